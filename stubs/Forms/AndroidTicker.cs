// Stand-in for Xamarin.Forms' Android platform (the host): the ticker that drives animations from the main loop.
using Stubs.Device;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>Animation ticks: while enabled, the device's main loop sends a signal about every 16 ms.</summary>
    internal sealed class AndroidTicker : Ticker
    {
        volatile bool running;

        AndroidTicker()
        {
        }

        /// <summary>The one ticker (Xamarin.Forms keeps it for the whole process).</summary>
        internal static AndroidTicker Instance { get; } = new AndroidTicker();

        /// <summary>Whether animations are waiting for ticks.</summary>
        internal bool Running
        {
            get { return running; }
        }

        /// <summary>Sends one tick with the time since the last one (on the main loop).</summary>
        internal void Tick()
        {
            SendSignals();
        }

        /// <summary>Ends every running animation at once (on the main loop).</summary>
        internal void Finish()
        {
            if (running)
            {
                SendFinish();
            }
        }

        protected override void EnableTimer()
        {
            running = true;
            Phone.Wake();
        }

        protected override void DisableTimer()
        {
            running = false;
        }
    }
}
