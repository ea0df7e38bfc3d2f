// Stand-in for the app's mobile backend (a server we can't have): answers the client's requests in-process,
// checks the X-ZUMO-AUTH token, and routes sign-in, table and custom API calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MobileServices.Backend
{
    /// <summary>The backend: one request in, one answer out, as a server would give it.</summary>
    public static class MobileBackend
    {
        /// <summary>While true every call answers 500 (InternalServerError), as a broken server does.</summary>
        public static bool Failing { get; set; }

        /// <summary>While true the feed's web server holds its answers, as a stalled network does.</summary>
        public static bool FeedHeld { get; set; }

        /// <summary>Serializes the reads and writes of the backend's files in the data folder.</summary>
        internal static readonly object FileLock = new object();

        /// <summary>Answers a request whose address is relative to the backend (".auth/login/...", "tables/...", "api/...").</summary>
        public static HttpResponseMessage Send(HttpRequestMessage request)
        {
            try
            {
                if (Failing)
                {
                    return Error(HttpStatusCode.InternalServerError, "An internal server error occurred.");
                }

                var target = request.RequestUri.OriginalString;
                var queryStart = target.IndexOf('?');
                var path = queryStart < 0 ? target : target.Substring(0, queryStart);
                var query = ParseQuery(queryStart < 0 ? string.Empty : target.Substring(queryStart + 1));
                var segments = path.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();

                string userId = null;
                IEnumerable<string> tokens;
                var token = request.Headers.TryGetValues("X-ZUMO-AUTH", out tokens) ? tokens.FirstOrDefault() : null;
                if (!string.IsNullOrEmpty(token))
                {
                    userId = TokenStore.UserOf(token);
                    if (userId == null)
                    {
                        return Error(HttpStatusCode.Unauthorized, "The authentication token is not valid.");
                    }
                }

                var body = request.Content == null ? null : request.Content.ReadAsStringAsync().Result;
                switch (segments[0])
                {
                    case ".auth":
                        if (segments.Length == 3 && segments[1] == "login" && request.Method == HttpMethod.Post)
                        {
                            return Login(segments[2]);
                        }
                        return Error(HttpStatusCode.NotFound, "Not found.");
                    case "tables":
                        if (userId == null)
                        {
                            return Error(HttpStatusCode.Unauthorized, "You must be logged in to use this application.");
                        }
                        return TableStore.Handle(request.Method, segments.Skip(1).ToArray(), body, userId);
                    case "api":
                        if (segments.Length != 2)
                        {
                            return Error(HttpStatusCode.NotFound, "Not found.");
                        }
                        return LotteryApis.Handle(segments[1], request.Method, query);
                    default:
                        return Error(HttpStatusCode.NotFound, "Not found.");
                }
            }
            catch (Exception e)
            {
                return Error(HttpStatusCode.InternalServerError, e.Message);
            }
        }

        /// <summary>Signs in the provider's user: a stable id per provider and a newly issued token.</summary>
        static HttpResponseMessage Login(string provider)
        {
            var known = new[] { "microsoftaccount", "google", "twitter", "facebook", "aad" };
            if (!known.Contains(provider))
            {
                return Error(HttpStatusCode.NotFound, "The provider is not configured.");
            }
            var hash = System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(provider));
            var userId = "sid:" + Convert.ToHexString(hash, 0, 16).ToLowerInvariant();
            var token = TokenStore.Issue(userId);
            var answer = new JObject
            {
                ["authenticationToken"] = token,
                ["user"] = new JObject { ["userId"] = userId }
            };
            return Json(HttpStatusCode.OK, answer);
        }

        /// <summary>The query string's parameters, names without regard to case.</summary>
        static Dictionary<string, string> ParseQuery(string query)
        {
            var parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var equals = pair.IndexOf('=');
                var name = equals < 0 ? pair : pair.Substring(0, equals);
                var value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
                parameters[Uri.UnescapeDataString(name.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
            return parameters;
        }

        /// <summary>An answer with a JSON body.</summary>
        internal static HttpResponseMessage Json(HttpStatusCode status, JToken body)
        {
            return new HttpResponseMessage(status)
            {
                Content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json")
            };
        }

        /// <summary>An error answer: {"message": ...}.</summary>
        internal static HttpResponseMessage Error(HttpStatusCode status, string message)
        {
            return Json(status, new JObject { ["message"] = message });
        }

        /// <summary>Parses JSON keeping date strings as they are and skipping comments.</summary>
        internal static JToken ParseJson(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return JToken.Load(reader, new JsonLoadSettings { CommentHandling = CommentHandling.Ignore });
            }
        }

        /// <summary>A file of the backend's own folder inside the data folder (looked up anew each time).</summary>
        internal static string DataFile(string name)
        {
            var folder = Stubs.DataFolder.File("Backend");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name);
        }

        /// <summary>A JSON file of the backend's folder, or the fallback when it is missing.</summary>
        internal static JToken ReadFile(string name, JToken fallback)
        {
            var file = DataFile(name);
            return File.Exists(file) ? ParseJson(File.ReadAllText(file)) : fallback;
        }

        /// <summary>Writes a JSON file of the backend's folder.</summary>
        internal static void WriteFile(string name, JToken content)
        {
            var file = DataFile(name);
            var temp = file + ".tmp";
            File.WriteAllText(temp, content.ToString(Formatting.Indented));
            File.Move(temp, file, true);
        }
    }
}
