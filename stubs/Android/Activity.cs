// Stand-in for the Android device (the host): Android.App.Activity, a screen of the app that Android starts.
using Android.Content;
using Android.OS;

namespace Android.App
{
    /// <summary>An activity; the device calls OnCreate when it starts it.</summary>
    public class Activity : Context
    {
        /// <summary>Called when the activity starts.</summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>How the device starts the activity.</summary>
        internal void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }
    }
}
