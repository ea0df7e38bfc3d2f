// Stand-in for Xamarin.Forms' Android platform (the host): the platform services behind Xamarin.Forms.Device.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Stubs.Device;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>Device services on the phone: its main thread, timers, ticker and Android's named sizes.</summary>
    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired
        {
            get { return !Phone.IsMainThread; }
        }

        /// <summary>
        /// Always Light here, unlike Xamarin.Forms on Android, which reads the system's night mode
        /// from its configuration.
        /// </summary>
        public OSAppTheme RequestedTheme
        {
            get { return OSAppTheme.Light; }
        }

        public string RuntimePlatform
        {
            get { return Device.Android; }
        }

        public void BeginInvokeOnMainThread(Action action)
        {
            Phone.Post(action);
        }

        public Ticker CreateTicker()
        {
            return AndroidTicker.Instance;
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                var text = new StringBuilder();
                foreach (var b in hash)
                {
                    text.Append(b.ToString("x2"));
                }
                return text.ToString();
            }
        }

        /// <summary>Android's sizes in sp.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 12;
                case NamedSize.Medium:
                    return 14;
                case NamedSize.Large:
                    return 18;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Title:
                    return 24;
                default:
                    if (targetElementType != null && (typeof(Entry).IsAssignableFrom(targetElementType) || typeof(Editor).IsAssignableFrom(targetElementType)))
                    {
                        return 18;
                    }
                    return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        /// <summary>
        /// This throws here, whereas Xamarin.Forms on Android downloads the stream over HTTP, so
        /// remote image sources fail.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            throw new NotSupportedException("The device stand-in loads no remote images or streams.");
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            throw new NotSupportedException("No isolated storage on the device stand-in.");
        }

        /// <summary>As on Android: a VIEW intent for the URI.</summary>
        public void OpenUriAction(Uri uri)
        {
            Forms.Context.StartActivity(new global::Android.Content.Intent(global::Android.Content.Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString())));
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Phone.StartTimer(interval, callback);
        }

        public void QuitApplication()
        {
            Phone.Log("The app asked to quit.");
        }

        /// <summary>
        /// Always zero here, unlike Xamarin.Forms on Android, which measures the view's native
        /// renderer.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(0, 0));
        }
    }
}
