/*
 * Signs the user in with a mobile service provider on Android and caches the user id and token in
 * secure storage, so later calls reuse them without a new login. AuthorizeAsync tries the cache
 * first through LoadCachedAuthorization. Both paths set App.AuthenticatedUser and register push
 * notifications. ClearAuthorizationAsync undoes this by wiping web cookies, deleting the cached
 * keys, unregistering push notifications and clearing the user last.
 */
using System;
using System.Threading.Tasks;

using Android.Content;
using Android.OS;
using Android.Webkit;
using CalreRo.Interfaces;
using Microsoft.WindowsAzure.MobileServices;
using XLabs.Ioc;
using XLabs.Platform.Services;
using Xamarin.Forms;

namespace CalreRo.Shared
{
    /// <summary>
    /// Handles login for the Xamarin Android client.
    /// </summary>
    public class PlatformAuth : IPlatformAuth
    {
        /// <summary>
        /// These are the secure storage keys: AuthorizeAsync writes them, LoadCachedAuthorization
        /// reads them and ClearAuthorizationAsync deletes them, so all three must agree.
        /// </summary>
        const string KEY_UID = "oauth_uid";
        const string KEY_TOKEN = "oauth_token";

        public PlatformAuth()
        {
        }


        /// <summary>
        /// Asynchronously logs a user into the selected <paramref name="provider"/>
        /// </summary>
        /// <param name="provider">The provider to login with.</param>
        /// <returns>Task [Representing the execution of this method.]</returns>
        public async Task<bool> AuthorizeAsync(MobileServiceAuthenticationProvider provider)
        {
            try
            {
                // A true result means the cache already filled App.AuthenticatedUser and
                // registered push, so no login prompt is shown.
                if (!LoadCachedAuthorization())
                {
                    App.AuthenticatedUser = await App.MobileService
                        .LoginAsync(Forms.Context, provider);

                    var cache = Resolver.Resolve<ISecureStorage>();
                    // The values are stored as UTF-8 bytes because secure storage takes byte
                    // arrays, and LoadCachedAuthorization decodes them with the same encoding.
                    cache.Store(KEY_UID, System.Text.Encoding.UTF8.GetBytes(App.AuthenticatedUser.UserId));
                    cache.Store(KEY_TOKEN, System.Text.Encoding.UTF8.GetBytes(App.AuthenticatedUser.MobileServiceAuthenticationToken));

                    // Only the fresh path registers here; LoadCachedAuthorization has already
                    // registered on the cached path.
                    Resolver.Resolve<IPushNotifications>().RegisterPushNotifications();
                }

                return true;
            }
            catch (InvalidOperationException ioe)
            {
                // Only an InvalidOperationException from login or storage becomes a false result;
                // any other exception propagates to the caller.
                System.Console.WriteLine(ioe.Message);
            }
            return false;
        }

        public bool LoadCachedAuthorization()
        {
            try
            {
                var cache = Resolver.Resolve<ISecureStorage>();
                byte[] uidBytes = cache.Retrieve(KEY_UID);
                byte[] tokenBytes = cache.Retrieve(KEY_TOKEN);
                // If either entry cannot be read or decoded, the exception reaches the catch below
                // and the method reports no cached login.
                var uid = System.Text.Encoding.UTF8.GetString(uidBytes, 0, uidBytes.Length);
                var token = System.Text.Encoding.UTF8.GetString(tokenBytes, 0, tokenBytes.Length);
                App.AuthenticatedUser = new MobileServiceUser(uid) { MobileServiceAuthenticationToken = token };
                Resolver.Resolve<IPushNotifications>().RegisterPushNotifications();
                return true;
            }
            catch (Exception)
            {
                Console.WriteLine("No cached credentials found.");
                return false;
            }
        }

        public async Task ClearAuthorizationAsync()
        {
            try{
                // A throwaway WebView gives access to the application's WebView cache, which is
                // cleared together with the cookies.
                var webView = new Android.Webkit.WebView(Forms.Context);
                webView.ClearCache(true);

                // Before Lollipop (L), cookies are removed through the older API and persisted
                // with CookieSyncManager; later versions use RemoveAllCookies and Flush.
                if(Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.L)
                {
                    CookieManager.Instance.RemoveAllCookie();
                    CookieSyncManager.CreateInstance(Forms.Context);
                    CookieSyncManager.Instance.Sync();
                }
                else
                {
                    CookieManager.Instance.RemoveAllCookies(null);
                    CookieManager.Instance.Flush();
                }
            }catch(Exception e){
                if (e.InnerException != null)
                    Console.WriteLine(e.InnerException.Message);
                Console.WriteLine(e.Message);
            }

            // A separate try block means a cookie failure does not stop the cached credentials
            // from being deleted, so the next AuthorizeAsync cannot reuse them.
            try
            {
                var cache = Resolver.Resolve<ISecureStorage>();
                cache.Delete(KEY_UID);
                cache.Delete(KEY_TOKEN);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            // Awaited, so callers see the user signed out only once unregistration has finished;
            // its errors are logged inside.
            await UnregisterNotificationHub();

            // The user is cleared last, after storage and push cleanup have been attempted.
            App.AuthenticatedUser = null;
        }

        async Task UnregisterNotificationHub()
        {
            try
            {
                Console.WriteLine("Trying to unregister notification hub");
                await Resolver.Resolve<IPushNotifications>().UnregisterPushNotificationsAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
