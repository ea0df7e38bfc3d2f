using System;

namespace CalreRo.Helpers.Analytics
{
    /// <summary>
    /// Tracks the app's handled exceptions by writing them to the device log.
    /// </summary>
    public class Manager
    {
        private static Manager instance;

        private Manager()
        {
        }

        public static Manager Instance
        {
            get { return instance ?? (instance = new Manager()); }
        }

        public void TrackException(Exception e)
        {
            Console.WriteLine("Exception tracked: {0}", e);
        }
    }
}
