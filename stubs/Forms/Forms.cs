// Stand-in for Xamarin.Forms' Android platform (the host): Forms.Init and Forms.Context.
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    /// <summary>Starts Xamarin.Forms on the device.</summary>
    public static class Forms
    {
        /// <summary>The activity given to Init.</summary>
        public static Context Context { get; private set; }

        /// <summary>Sets up Xamarin.Forms for the activity: platform services, device info, system resources.</summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider>();
        }
    }
}
