// Replacement for the Xam.Plugins.Settings library (Refractored.Xam.Settings): CrossSettings and a settings store kept in settings.json of the data folder.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Refractored.Xam.Settings.Abstractions;

namespace Refractored.Xam.Settings
{
    /// <summary>Gives the app's settings.</summary>
    public static class CrossSettings
    {
        private static readonly ISettings Settings = new FileSettings();

        /// <summary>The settings of this device.</summary>
        public static ISettings Current
        {
            get { return Settings; }
        }
    }

    /// <summary>Settings kept as JSON in settings.json of the data folder; the file is read at each get and written at each update.</summary>
    internal sealed class FileSettings : ISettings
    {
        private const string FileName = "settings.json";
        private static readonly object Gate = new object();

        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind,
            DateParseHandling = DateParseHandling.None
        });

        public T GetValueOrDefault<T>(string key, T defaultValue = default(T))
        {
            lock (Gate)
            {
                JToken token;
                if (!Load().TryGetValue(key, out token))
                {
                    return defaultValue;
                }
                return token.ToObject<T>(Serializer);
            }
        }

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (Gate)
            {
                var values = Load();
                // Any value Json.NET can convert is stored here, and a null value is stored as
                // JSON null, whereas the Xam.Plugins.Settings Android store throws
                // ArgumentException for types it does not handle.
                values[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value, Serializer);
                Save(values);
                return true;
            }
        }

        private static JObject Load()
        {
            var path = Stubs.DataFolder.File(FileName);
            if (!File.Exists(path))
            {
                return new JObject();
            }

            using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(path))))
            {
                reader.DateParseHandling = DateParseHandling.None;
                return JObject.Load(reader);
            }
        }

        private static void Save(JObject values)
        {
            var path = Stubs.DataFolder.File(FileName);
            var temp = path + ".tmp";
            File.WriteAllText(temp, values.ToString(Formatting.Indented));
            File.Move(temp, path, true);
        }
    }
}
