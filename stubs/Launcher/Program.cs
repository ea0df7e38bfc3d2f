// Stand-in for Android starting the app (the host): starts the launcher activity, MainActivity, on the device
// stand-in and runs the phone's screen and touch as a console on stdin/stdout.
using System;
using Stubs.Device;

namespace Launcher
{
    /// <summary>Starts the app on the phone and hands the console to it.</summary>
    public static class Program
    {
        /// <summary>Starts MainActivity, runs commands from stdin until quit, then stops the phone.</summary>
        public static void Main()
        {
            // The screen goes to stdout; the app's own Console output goes to stderr, as Android logs it.
            var screen = Console.Out;
            Console.SetOut(Console.Error);
            Phone.Start(new CalreRo.Droid.MainActivity());
            try
            {
                Phone.RunConsole(Console.In, screen);
            }
            finally
            {
                Phone.Stop();
            }
        }
    }
}
