using System;
using System.IO;
using System.Reflection;
using CalreRo.Common;
using CalreRo.Droid;
using MobileServices.Backend;
using Stubs.Device;
using Xunit;

// The app is one static world (the Forms application, the loader, the backend client): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CalreRo.Tests
{
    /// <summary>
    /// The app as MainActivity starts it on the device stand-in, with a fresh data folder for each test.
    /// </summary>
    public abstract class OnThePhone : IDisposable
    {
        // Rows of the region list: the Canada group comes first.
        protected const int Ontario = 2;
        protected const int California = 5;
        protected const int Texas = 7;

        protected OnThePhone()
        {
            DataFolder = Directory.CreateTempSubdirectory("calrero-test").FullName;
            Environment.SetEnvironmentVariable("CALRERO_DATA", DataFolder);
        }

        protected string DataFolder { get; private set; }

        /// <summary>
        /// Starts the app as a new process would: no signed-in user and no feed in memory.
        /// </summary>
        protected string Start()
        {
            Phone.Stop();
            App.AuthenticatedUser = null;
            ResetSingleton(typeof(XmlLoader));
            ResetSingleton(typeof(XmlHelper));
            Phone.Start(new MainActivity());
            return Phone.Screen();
        }

        /// <summary>
        /// Runs the commands in turn and gives the last screen; the app must raise no error.
        /// </summary>
        protected static string Do(params string[] commands)
        {
            string screen = null;
            foreach (var command in commands)
            {
                screen = Phone.Do(command);
                Assert.DoesNotContain("! error", screen);
            }
            return screen;
        }

        /// <summary>
        /// A first start that chooses the region of the given row and opens its results.
        /// </summary>
        protected string OpenResults(int regionRow)
        {
            Start();
            return Do("tap Continue", "row " + regionRow, "tap Continue", "tap Okay");
        }

        public void Dispose()
        {
            Phone.Stop();
            MobileBackend.Failing = false;
            MobileBackend.FeedHeld = false;
        }

        private static void ResetSingleton(Type type)
        {
            type.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }
}
