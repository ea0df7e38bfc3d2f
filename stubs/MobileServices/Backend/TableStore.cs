// Stand-in for the app's mobile backend (a server we can't have): its tables, each kept as JSON in the data folder.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MobileServices.Backend
{
    /// <summary>
    /// The tables (UserHistory, UserAlert), one file each (Backend/table_NAME.json), holding
    /// [{"owner": userId, "row": {...}}]: every user reads and changes only the rows they inserted.
    /// </summary>
    internal static class TableStore
    {
        /// <summary>
        /// Keeps each table as one JSON array of rows tagged with their owner, read and rewritten
        /// whole under the backend's file lock on every call, so each user lists, patches and
        /// deletes only their own rows; a POST id already used by any user gives 409, and a GET
        /// with an id is answered 405.
        /// </summary>
        static readonly string[] Tables = { "UserHistory", "UserAlert" };

        /// <summary>Answers a table call: GET tables/NAME, POST tables/NAME, PATCH or DELETE tables/NAME/ID.</summary>
        public static HttpResponseMessage Handle(HttpMethod method, string[] path, string body, string userId)
        {
            if (path.Length < 1 || path.Length > 2 || !Tables.Contains(path[0]))
            {
                return MobileBackend.Error(HttpStatusCode.NotFound, "The table does not exist.");
            }
            var id = path.Length == 2 ? path[1] : null;
            JObject item = null;
            if (method == HttpMethod.Post || method == HttpMethod.Patch)
            {
                try
                {
                    item = MobileBackend.ParseJson(body ?? string.Empty) as JObject;
                }
                catch (JsonException)
                {
                }
                if (item == null)
                {
                    return MobileBackend.Error(HttpStatusCode.BadRequest, "The body must be a JSON object.");
                }
            }

            lock (MobileBackend.FileLock)
            {
                var fileName = "table_" + path[0] + ".json";
                var records = (JArray)MobileBackend.ReadFile(fileName, new JArray());
                var owned = records.Children<JObject>().Where(r => (string)r["owner"] == userId).ToList();
                var record = id == null ? null : owned.FirstOrDefault(r => (string)r["row"]["id"] == id);

                if (method == HttpMethod.Get && id == null)
                {
                    return MobileBackend.Json(HttpStatusCode.OK, new JArray(owned.Select(r => r["row"])));
                }
                if (method == HttpMethod.Post && id == null)
                {
                    var newId = (string)item["id"];
                    if (string.IsNullOrEmpty(newId))
                    {
                        newId = Guid.NewGuid().ToString("N");
                    }
                    else if (records.Any(r => (string)r["row"]["id"] == newId))
                    {
                        return MobileBackend.Error(HttpStatusCode.Conflict, "A row with this id already exists.");
                    }
                    item["id"] = newId;
                    records.Add(new JObject { ["owner"] = userId, ["row"] = item });
                    MobileBackend.WriteFile(fileName, records);
                    return MobileBackend.Json(HttpStatusCode.Created, item);
                }
                if ((method == HttpMethod.Patch || method == HttpMethod.Delete) && id != null)
                {
                    if (record == null)
                    {
                        return MobileBackend.Error(HttpStatusCode.NotFound, "The row does not exist.");
                    }
                    var row = (JObject)record["row"];
                    if (method == HttpMethod.Patch)
                    {
                        foreach (var property in item.Properties().Where(p => p.Name != "id"))
                        {
                            row[property.Name] = property.Value;
                        }
                    }
                    else
                    {
                        record.Remove();
                    }
                    MobileBackend.WriteFile(fileName, records);
                    return MobileBackend.Json(HttpStatusCode.OK, row);
                }
                return MobileBackend.Error(HttpStatusCode.MethodNotAllowed, "The method is not allowed here.");
            }
        }
    }
}
