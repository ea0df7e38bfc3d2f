using Acr.UserDialogs;
using CalreRo.Common;
using CalreRo.Interfaces;
using Microsoft.WindowsAzure.MobileServices;
using System;
using System.Net;
using System.Threading.Tasks;
using XLabs.Ioc;
using XLabs.Platform.Services;
using Xamarin.Forms;

namespace CalreRo.PageModel
{
    /// <summary>
    /// Base for page models. It raises busy-state changes to the page and shows network, sign-in
    /// and general error alerts through UserDialogs.
    /// </summary>
    public class BasePageModel
    {
        public delegate void BusyHandler(bool busy);
        public event BusyHandler OnBusyUpdate;

        public BasePageModel ()
        {

        }

        public void SetBusy (bool busy)
        {
            // Nothing is raised when no page has subscribed, so SetBusy can be called before a
            // page attaches.
            if (OnBusyUpdate != null)
            {
                OnBusyUpdate.Invoke(busy);
            }
        }

        public async Task<bool> RequestAuthorization(MobileServiceAuthenticationProvider provider)
        {            
            return await DependencyService.Get<IPlatformAuth>().AuthorizeAsync(provider);
        }

        protected bool NetworkReachable ()
        {
            bool isConnected = false;

            var network = Resolver.Resolve<INetwork>();
            var status = network.InternetConnectionStatus();

            // Any status other than NotReachable counts as connected. Only the unreachable case
            // shows an alert, so callers should not alert again when this returns false.
            if (status != NetworkStatus.NotReachable)
            {
                isConnected = true;
            }
            else
            {
                UserDialogs.Instance.Alert(Constants.NetworkUnreachable, Constants.ErrorDialogTitle, Constants.BUTTON_OKAY);
            }

            return isConnected;
        }

        protected void HandleException (Exception e)
        {
            // Default to an empty string, only set if we need to replace with something more meaningful.
            string message = string.Empty;

            // See if this is a Web Exception of some kind.
            WebException webEx = e as WebException;
            // Only ConnectFailure and ReceiveFailure map to the network message. Other web
            // statuses fall through to the exception's own message.
            if (webEx != null)
            {
                // Status = 2, which equals ConnectFailure, means the server never responded.
                if (webEx.Status == WebExceptionStatus.ConnectFailure || webEx.Status.ToString().Equals("ReceiveFailure"))
                {
                    message = Constants.NetworkUnreachable;
                }
            }

            // Is this a MobileServiceInvalidOperationException?
            MobileServiceInvalidOperationException appServiceEx = e as MobileServiceInvalidOperationException;
            // Check if it's a 401, which means we're not properly authorized via the mobile-app server is our token expired?
            // Set up a better message, and clear out the known authorization as well.
            if (string.IsNullOrEmpty(message) && appServiceEx != null && appServiceEx.Response.StatusCode == HttpStatusCode.Unauthorized )
            {
                // If the current app user is null, then this is an authorization error - otherwise it's likely
                // an expired authorization token.
                message = App.AuthenticatedUser == null ? Constants.Unauthorized : Constants.SessionExpired;
                // Clear the login regardless.
                DependencyService.Get<IPlatformAuth>().ClearAuthorizationAsync();
            }

            // Check for cancelled operation and don't throw alert if thats the case
            OperationCanceledException cancelled = e as OperationCanceledException;
            // Cancellations return with no alert. This check comes after the 401 branch, so a
            // cancelled operation never clears the sign-in.
            if(cancelled != null)
            {
                return;
            }

            // Ok, set a default error message if we didn't get here with one.
            if (string.IsNullOrEmpty(message))
            {
                // This fallback makes sure the alert always has text when no specific mapping
                // matched.
                message = e.Message;
            }

            // Display the alert message.
            UserDialogs.Instance.Alert(
                message,
                Constants.ErrorDialogTitle,
                Constants.BUTTON_OKAY
                );
        }
    }
}
