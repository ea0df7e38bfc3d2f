/*
 * Registers the device's push id with the notification hub under a message template tagged with
 * the signed-in user's id. It removes every hub registration for that id on unregister.
 */
using System.Threading.Tasks;
using CalreRo.Common;
using CalreRo.Interfaces;
using Stubs.Push;
using Xamarin.Forms;

namespace CalreRo.Shared
{
    /// <summary>
    /// Registers the device for the jackpot notifications of the signed-in user.
    /// </summary>
    public class PushNotifications : IPushNotifications
    {
        /// <summary>
        /// The hub fills $(message) from the sent notification's message property.
        /// </summary>
        const string JackpotTemplate = "{\"data\":{\"message\":\"$(message)\"}}";

        public void RegisterPushNotifications()
        {
            var registrationId = PushService.Register(Forms.Context, Constants.GOOGLE_SENDER_ID);
            // App.AuthenticatedUser must be set before this call.
            Hub().RegisterTemplate(registrationId, Constants.NOTIFICATION_HUB_TEMPLATE_NAME, JackpotTemplate, App.AuthenticatedUser.UserId);
        }

        public Task UnregisterPushNotificationsAsync()
        {
            // Runs on a pool thread so the caller is not blocked.
            return Task.Run(() =>
            {
                var registrationId = PushService.Register(Forms.Context, Constants.GOOGLE_SENDER_ID);
                Hub().UnregisterAll(registrationId);
            });
        }

        static NotificationHub Hub()
        {
            return new NotificationHub(Constants.AZURE_NOTIF_HUB_PATH, Constants.AZURE_NOTIF_HUB_ENDPOINT, Forms.Context);
        }
    }
}
