// Replacement for the Azure Mobile Apps client (Microsoft.WindowsAzure.MobileServices): tables and table queries.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices
{
    /// <summary>A backend table whose rows are T (serialized with their JsonProperty names).</summary>
    public interface IMobileServiceTable<T>
    {
        /// <summary>Adds the item; the backend's new id is written back into it.</summary>
        Task InsertAsync(T item);

        /// <summary>Replaces the fields of the row with the item's id.</summary>
        Task UpdateAsync(T item);

        /// <summary>Removes the row with the item's id.</summary>
        Task DeleteAsync(T item);

        /// <summary>A query for the rows that match the predicate.</summary>
        IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);
    }

    /// <summary>A query on a backend table.</summary>
    public interface IMobileServiceTableQuery<T>
    {
        /// <summary>Runs the query.</summary>
        Task<List<T>> ToListAsync();
    }

    /// <summary>A table reached through the client.</summary>
    internal sealed class MobileServiceTable<T> : IMobileServiceTable<T>
    {
        readonly MobileServiceClient client;
        readonly string name;

        /// <summary>The table of that name.</summary>
        public MobileServiceTable(MobileServiceClient client, string name)
        {
            this.client = client;
            this.name = name;
        }

        /// <summary>Adds the item; the backend's new id is written back into it.</summary>
        public async Task InsertAsync(T item)
        {
            var row = ToRow(item);
            if (string.IsNullOrEmpty((string)row["id"]))
            {
                row.Remove("id");
            }
            var request = client.CreateRequest(HttpMethod.Post, "tables/" + name, null);
            request.Content = MobileServiceClient.JsonContent(row);
            await SendAndPopulate(request, item);
        }

        /// <summary>Replaces the fields of the row with the item's id.</summary>
        public async Task UpdateAsync(T item)
        {
            var row = ToRow(item);
            var request = client.CreateRequest(HttpMethod.Patch, "tables/" + name + "/" + Uri.EscapeDataString(IdOf(row)), null);
            request.Content = MobileServiceClient.JsonContent(row);
            await SendAndPopulate(request, item);
        }

        /// <summary>Removes the row with the item's id.</summary>
        public async Task DeleteAsync(T item)
        {
            var row = ToRow(item);
            var request = client.CreateRequest(HttpMethod.Delete, "tables/" + name + "/" + Uri.EscapeDataString(IdOf(row)), null);
            await client.SendAsync(request);
        }

        /// <summary>A query for the rows that match the predicate.</summary>
        public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate)
        {
            return new MobileServiceTableQuery<T>(this, predicate);
        }

        /// <summary>Every row of the table that the backend lets the current user read.</summary>
        internal async Task<List<T>> ReadAllAsync()
        {
            var request = client.CreateRequest(HttpMethod.Get, "tables/" + name, null);
            var response = await client.SendAsync(request);
            var json = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<List<T>>(json) ?? new List<T>();
        }

        /// <summary>The item as a JSON row, its id (in any letter case) under "id".</summary>
        static JObject ToRow(T item)
        {
            var row = JObject.FromObject(item);
            var idProperty = row.Properties().FirstOrDefault(p => string.Equals(p.Name, "id", StringComparison.OrdinalIgnoreCase));
            if (idProperty != null && idProperty.Name != "id")
            {
                idProperty.Remove();
                row["id"] = idProperty.Value;
            }
            return row;
        }

        /// <summary>The row's id; an item without one can't be updated or deleted.</summary>
        static string IdOf(JObject row)
        {
            var id = (string)row["id"];
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentException("The item must have an id.", "item");
            }
            return id;
        }

        /// <summary>Sends the request and copies the backend's row back into the item.</summary>
        async Task SendAndPopulate(HttpRequestMessage request, T item)
        {
            var response = await client.SendAsync(request);
            var json = await response.Content.ReadAsStringAsync();
            JsonConvert.PopulateObject(json, item);
        }
    }

    /// <summary>A query on a table: the rows are read and filtered with the compiled predicate.</summary>
    internal sealed class MobileServiceTableQuery<T> : IMobileServiceTableQuery<T>
    {
        readonly MobileServiceTable<T> table;
        readonly Expression<Func<T, bool>> predicate;

        /// <summary>The rows of the table that match the predicate.</summary>
        public MobileServiceTableQuery(MobileServiceTable<T> table, Expression<Func<T, bool>> predicate)
        {
            this.table = table;
            this.predicate = predicate;
        }

        /// <summary>Runs the query.</summary>
        public async Task<List<T>> ToListAsync()
        {
            var match = predicate.Compile();
            var rows = await table.ReadAllAsync();
            return rows.Where(match).ToList();
        }
    }
}
