// Stand-in for the push notification service (Google Cloud Messaging) and the Azure notification
// hub: the device gets a registration id, and the hub keeps its registrations in the data folder.
// Nothing is ever sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Newtonsoft.Json;

namespace Stubs.Push
{
    /// <summary>The device's registration with the push service.</summary>
    public static class PushService
    {
        /// <summary>Registers the device for the sender and gives its registration id (the same each time).</summary>
        public static string Register(Context context, string senderId)
        {
            var path = DataFolder.File("push_registration_id.txt");
            if (!File.Exists(path))
            {
                File.WriteAllText(path, Guid.NewGuid().ToString("N"));
            }
            return File.ReadAllText(path);
        }
    }

    /// <summary>One registration kept by the hub.</summary>
    public class HubRegistration
    {
        public string Hub { get; set; }
        public string RegistrationId { get; set; }
        public string TemplateName { get; set; }
        public string Template { get; set; }
        public string[] Tags { get; set; }
    }

    /// <summary>A notification hub, named by its path and reached with its connection string.</summary>
    public class NotificationHub
    {
        private static readonly object Gate = new object();
        private readonly string path;

        public NotificationHub(string notificationHubPath, string connectionString, Context context)
        {
            path = notificationHubPath;
        }

        /// <summary>The registrations that the hub keeps.</summary>
        public static List<HubRegistration> Registrations
        {
            get
            {
                lock (Gate)
                {
                    var file = DataFolder.File("push_registrations.json");
                    return File.Exists(file)
                        ? JsonConvert.DeserializeObject<List<HubRegistration>>(File.ReadAllText(file))
                        : new List<HubRegistration>();
                }
            }
        }

        /// <summary>Registers a template for the device; one of the same name replaces the earlier one.</summary>
        public void RegisterTemplate(string registrationId, string templateName, string template, params string[] tags)
        {
            Update(list =>
            {
                list.RemoveAll(r => r.Hub == path && r.RegistrationId == registrationId && r.TemplateName == templateName);
                list.Add(new HubRegistration { Hub = path, RegistrationId = registrationId, TemplateName = templateName, Template = template, Tags = tags });
            });
        }

        /// <summary>Removes every registration of the device.</summary>
        public void UnregisterAll(string registrationId)
        {
            Update(list => list.RemoveAll(r => r.Hub == path && r.RegistrationId == registrationId));
        }

        private static void Update(Action<List<HubRegistration>> change)
        {
            lock (Gate)
            {
                var list = Registrations;
                change(list);
                File.WriteAllText(DataFolder.File("push_registrations.json"), JsonConvert.SerializeObject(list));
            }
        }
    }
}
