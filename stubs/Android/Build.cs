// Stand-in for the Android device (the host): Android.OS.Build, the device's Android version.
namespace Android.OS
{
    /// <summary>Android API levels.</summary>
    public enum BuildVersionCodes
    {
        /// <summary>Android 5.0, Lollipop.</summary>
        L = 21,

        /// <summary>Android 6.0, Marshmallow: the device's level.</summary>
        M = 23
    }

    /// <summary>Facts about the device's build.</summary>
    public static class Build
    {
        /// <summary>The Android version.</summary>
        public static class VERSION
        {
            /// <summary>The device's API level (Marshmallow).</summary>
            public static BuildVersionCodes SdkInt
            {
                get { return BuildVersionCodes.M; }
            }
        }
    }
}
