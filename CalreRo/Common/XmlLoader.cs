/*
 * Looks up the download URL for the lottery XML through the Azure Mobile Services API and starts a
 * platform download of it. Results are reported through three events, each raised on the main
 * thread. InitializeAsync runs the work on a pool thread. Because _Execute is async void, the
 * returned task ends when _Execute reaches its first incomplete await, not when the download
 * finishes. Completion and failure arrive later through OnReady and OnError. The endpoint is
 * fetched once and kept in endpoints for later calls.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using CalreRo.Interfaces;
using CalreRo.Model.Azure;
using Microsoft.WindowsAzure.MobileServices;
using XLabs.Ioc;
using XLabs.Platform.Services;
using Xamarin.Forms;

namespace CalreRo.Common
{
    public class XmlLoader
    {
        private static XmlLoader instance;

        /// <summary>
        /// Receives true when work starts, and false when the download completes or fails, or when
        /// an exception is caught.
        /// </summary>
        public delegate void BusyHandler(bool busy);

        public event BusyHandler OnBusyUpdate;

        public event Action OnReady;

        public event Action<Exception> OnError;

        /// <summary>
        /// Filled by the first successful API call. A null reply leaves it null, so the next run
        /// asks the server again.
        /// </summary>
        private XmlEndpoint endpoints;

        private XmlLoader()
        {
        }

        public static XmlLoader Instance
        {
            get { return instance ?? (instance = new XmlLoader()); }
        }

        /// <summary>
        /// Handlers run through BeginInvokeOnMainThread so UI subscribers are called on the UI
        /// thread. Nothing is raised when there are no subscribers.
        /// </summary>
        private void SetBusy(bool busy)
        {
            if (OnBusyUpdate != null)
            {
                Device.BeginInvokeOnMainThread(() => OnBusyUpdate(busy));
            }
        }

        public Task InitializeAsync()
        {
            return Task.Run(() =>
            {
                _Execute();
            }); 
        }

        private async void _Execute()
        {
            SetBusy(true);

            try
            {
                var networkInfo = Resolver.Resolve<INetwork>();
                var networkStatus = networkInfo.InternetConnectionStatus();

                // With no network, OnError receives Constants.NetworkUnreachable as its message,
                // and the method returns before any server call.
                if (networkStatus == NetworkStatus.NotReachable)
                {
                    // No network, no interwebz, check your connection. You don't get the good stuff.
                    if (OnError != null)
                    {
                        var e = new Exception(Constants.NetworkUnreachable);
                        Device.BeginInvokeOnMainThread(() => OnError(e));
                    }
                    return;
                }

                if (endpoints == null)
                {
                    endpoints = await App.MobileService.InvokeApiAsync<XmlEndpoint>("XmlEndpoint", HttpMethod.Get, null);

                    if (endpoints == null)
                    {
                        // Remote error. It's not you, it's them.
                        if (OnError != null)
                        {
                            var e = new Exception("Unable to contact remote server.");
                            Device.BeginInvokeOnMainThread(() => OnError(e));
                        }
                        return;
                    }
                }

                // The download outcome comes back through these two events instead of the awaited
                // call. Each handler clears busy before raising OnReady or OnError.
                var downloadHelper = Resolver.Resolve<IDownloadHelper>();

                downloadHelper.DownloadCompleted += () => {
                    SetBusy(false);
                    if (OnReady != null)
                    {
                        Device.BeginInvokeOnMainThread(OnReady);
                    }
                };

                downloadHelper.DownloadFailed += error => {
                    SetBusy(false);
                    if (OnError != null)
                    {
                        Device.BeginInvokeOnMainThread(() => OnError(error));
                    }
                };
                
                // Starts the download at the URL supplied by the endpoint lookup above.
                await downloadHelper.CreateDownloadTaskAsync(endpoints.Url);
            }
            catch (Exception e)
            {
                SetBusy(false);

                // The exception's own message is kept unless one of the cases below replaces it. A
                // MobileServiceInvalidOperationException with a status other than 500 or 401 also
                // keeps it.
                var message = e.Message; // Unhandled

                if (e is WebException)
                {
                    message = "Unable to contact the remote server, check you network connection.";
                }
                else if (e is MobileServiceInvalidOperationException)
                {
                    var er = e as MobileServiceInvalidOperationException;

                    if (er.Response.StatusCode == HttpStatusCode.InternalServerError)
                    {
                        message = "An internal server error occurred.";
                    } 
                    else if (er.Response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // On 401, stored authorization is cleared through the platform service;
                        // the call is not awaited.
                        DependencyService.Get<IPlatformAuth>().ClearAuthorizationAsync();
                        message = "Your session has expired.";
                    }
                }
                
                if (OnError != null)
                {
                    var error = new Exception(message);
                    Device.BeginInvokeOnMainThread(() => OnError(error));
                }
            }
        }
    }
}
