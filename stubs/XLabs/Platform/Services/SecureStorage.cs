// Replacement for the XLabs library (XLabs.Platform.Services): ISecureStorage and SecureStorage, a key-value byte store kept in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace XLabs.Platform.Services
{
    /// <summary>Stores byte values under keys.</summary>
    public interface ISecureStorage
    {
        /// <summary>Stores the bytes under the key, replacing any value there.</summary>
        void Store(string key, byte[] dataBytes);

        /// <summary>The bytes stored under the key, or null when there are none.</summary>
        byte[] Retrieve(string key);

        /// <summary>Removes the key; a missing key is fine.</summary>
        void Delete(string key);
    }

    /// <summary>Keeps the values in secure_storage.json of the data folder (base64), read and written at each call.</summary>
    public class SecureStorage : ISecureStorage
    {
        private const string FileName = "secure_storage.json";
        private static readonly object Gate = new object();

        /// <inheritdoc/>
        public void Store(string key, byte[] dataBytes)
        {
            lock (Gate)
            {
                var values = Load();
                values[key] = Convert.ToBase64String(dataBytes);
                Save(values);
            }
        }

        /// <inheritdoc/>
        public byte[] Retrieve(string key)
        {
            lock (Gate)
            {
                string value;
                return Load().TryGetValue(key, out value) ? Convert.FromBase64String(value) : null;
            }
        }

        /// <inheritdoc/>
        public void Delete(string key)
        {
            lock (Gate)
            {
                var values = Load();
                if (values.Remove(key))
                {
                    Save(values);
                }
            }
        }

        private static Dictionary<string, string> Load()
        {
            var path = Stubs.DataFolder.File(FileName);
            if (!File.Exists(path))
            {
                return new Dictionary<string, string>();
            }
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>();
        }

        private static void Save(Dictionary<string, string> values)
        {
            var path = Stubs.DataFolder.File(FileName);
            var temp = path + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(values, Formatting.Indented));
            File.Move(temp, path, true);
        }
    }
}
