// Shared by the replacements and stand-ins in stubs/: the one folder where everything the app or a
// stand-in keeps between runs lives ($CALRERO_DATA when set, else CalreRo under local app data).
using System;
using System.IO;

namespace Stubs
{
    public static class DataFolder
    {
        /// <summary>The data folder, created when missing. Read anew on each call, so a test can point it elsewhere.</summary>
        public static string Path
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("CALRERO_DATA");
                if (string.IsNullOrEmpty(path))
                {
                    path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CalreRo");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>A file of the data folder.</summary>
        public static string File(string name)
        {
            return System.IO.Path.Combine(Path, name);
        }
    }
}
