/*
 * Contract for registering push notifications synchronously and unregistering them asynchronously.
 */
using System.Threading.Tasks;

namespace CalreRo.Interfaces
{
    public interface IPushNotifications
    {
        void RegisterPushNotifications();

        Task UnregisterPushNotificationsAsync();
    }
}
