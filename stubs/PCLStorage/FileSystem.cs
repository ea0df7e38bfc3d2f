// Replacement for the PCLStorage library (PCLStorage): FileSystem.Current, whose LocalStorage is the folder LocalStorage of the data folder.
namespace PCLStorage
{
    /// <summary>The device's file system.</summary>
    public interface IFileSystem
    {
        /// <summary>The app's local storage folder.</summary>
        IFolder LocalStorage { get; }
    }

    /// <summary>Gives the file system of this device.</summary>
    public static class FileSystem
    {
        private static readonly IFileSystem Instance = new DataFolderFileSystem();

        /// <summary>The file system of this device.</summary>
        public static IFileSystem Current
        {
            get { return Instance; }
        }

        private sealed class DataFolderFileSystem : IFileSystem
        {
            /// <summary>LocalStorage in the data folder, created on use (the data folder is read anew each time).</summary>
            public IFolder LocalStorage
            {
                get
                {
                    var path = Stubs.DataFolder.File("LocalStorage");
                    System.IO.Directory.CreateDirectory(path);
                    return new FileSystemFolder(path);
                }
            }
        }
    }
}
