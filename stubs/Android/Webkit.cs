// Stand-in for the Android device (the host): Android.Webkit's WebView, CookieManager and CookieSyncManager,
// as the sign-out calls them (an in-memory cookie store).
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Webkit
{
    /// <summary>A web view; only its cache can be cleared here.</summary>
    public class WebView
    {
        /// <summary>A web view in the context.</summary>
        public WebView(Context context)
        {
        }

        /// <summary>Clears the resource cache (the device keeps none).</summary>
        public void ClearCache(bool includeDiskFiles)
        {
        }
    }

    /// <summary>The web views' cookies.</summary>
    public class CookieManager
    {
        readonly Dictionary<string, string> cookies = new Dictionary<string, string>();

        CookieManager()
        {
        }

        /// <summary>The one cookie manager.</summary>
        public static CookieManager Instance { get; } = new CookieManager();

        /// <summary>Removes every cookie (before Lollipop).</summary>
        public void RemoveAllCookie()
        {
            lock (cookies)
            {
                cookies.Clear();
            }
        }

        /// <summary>Removes every cookie (from Lollipop on); the callback is not called.</summary>
        public void RemoveAllCookies(object callback)
        {
            RemoveAllCookie();
        }

        /// <summary>Writes the cookies to storage (nothing to write here).</summary>
        public void Flush()
        {
        }
    }

    /// <summary>Syncs cookies to storage before Lollipop.</summary>
    public class CookieSyncManager
    {
        static CookieSyncManager instance;

        CookieSyncManager()
        {
        }

        /// <summary>The instance; as on Android, CreateInstance must come first.</summary>
        public static CookieSyncManager Instance
        {
            get
            {
                if (instance == null)
                {
                    throw new InvalidOperationException("CookieSyncManager::createInstance() needs to be called before CookieSyncManager::getInstance()");
                }
                return instance;
            }
        }

        /// <summary>Creates the instance once and returns it.</summary>
        public static CookieSyncManager CreateInstance(Context context)
        {
            return instance ?? (instance = new CookieSyncManager());
        }

        /// <summary>Syncs the cookies (nothing to sync here).</summary>
        public void Sync()
        {
        }
    }
}
