using System.Collections.Generic;
using System.Threading.Tasks;
using CalreRo.Model.Azure;
using Microsoft.WindowsAzure.MobileServices;

namespace CalreRo.Common
{
    /// <summary>
    /// The backend services that the page models reach.
    /// </summary>
    public class AzureServices
    {
        private static AzureServices instance;

        private AzureServices()
        {
            AlertsService = new AlertsService();
        }

        public static AzureServices Instance
        {
            get { return instance ?? (instance = new AzureServices()); }
        }

        public AlertsService AlertsService { get; private set; }
    }

    /// <summary>
    /// The jackpot alerts kept by the backend.
    /// </summary>
    public class AlertsService
    {
        public IMobileServiceTable<UserAlert> Table
        {
            get { return App.MobileService.GetTable<UserAlert>(); }
        }

        /// <summary>
        /// The signed-in user's alerts.
        /// </summary>
        public Task<List<UserAlert>> GetAlerts()
        {
            var userId = App.AuthenticatedUser == null ? null : App.AuthenticatedUser.UserId;
            return Table.Where(a => a.ProviderId == userId).ToListAsync();
        }
    }
}
