// Stand-in for Xamarin.Forms' Android platform (the host): the activity that runs a Xamarin.Forms application.
using System;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>An activity showing a Xamarin.Forms application on the device.</summary>
    public class FormsApplicationActivity : global::Android.App.Activity
    {
        /// <summary>Makes the application current and hands it to the device, which starts it and shows its MainPage.</summary>
        protected void LoadApplication(Application application)
        {
            Application.Current = application;
            Stubs.Device.Phone.Load(application);
        }
    }
}
