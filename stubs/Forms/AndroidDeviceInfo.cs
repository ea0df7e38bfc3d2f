// Stand-in for Xamarin.Forms' Android platform (the host): the phone's screen for Device.Info.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>A 1080 x 1920 portrait screen at density 3.</summary>
    internal sealed class AndroidDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize
        {
            get { return new Size(1080, 1920); }
        }

        public override Size ScaledScreenSize
        {
            get { return new Size(360, 640); }
        }

        public override double ScalingFactor
        {
            get { return 3; }
        }
    }
}
