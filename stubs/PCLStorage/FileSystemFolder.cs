// Replacement for the PCLStorage library (PCLStorage): FileSystemFolder and FileSystemFile, IFolder and IFile over System.IO.
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>A folder of the disk.</summary>
    public class FileSystemFolder : IFolder
    {
        /// <summary>The folder at that path.</summary>
        public FileSystemFolder(string path)
        {
            Path = path;
            Name = System.IO.Path.GetFileName(path.TrimEnd(System.IO.Path.DirectorySeparatorChar));
        }

        /// <inheritdoc/>
        public string Name { get; }

        /// <inheritdoc/>
        public string Path { get; }

        /// <inheritdoc/>
        public Task<ExistenceCheckResult> CheckExistsAsync(string name)
        {
            return Run(() => CheckExists(name));
        }

        /// <inheritdoc/>
        public Task<IFolder> GetFolderAsync(string name)
        {
            return Run(() => GetFolder(name));
        }

        /// <inheritdoc/>
        public Task<IFile> GetFileAsync(string name)
        {
            return Run(() => GetFile(name));
        }

        /// <inheritdoc/>
        public Task<IFolder> CreateFolderAsync(string name, CreationCollisionOption option)
        {
            return Run(() => CreateFolder(name, option));
        }

        /// <inheritdoc/>
        public Task<IFile> CreateFileAsync(string name, CreationCollisionOption option)
        {
            return Run(() => CreateFile(name, option));
        }

        private static Task<T> Run<T>(Func<T> work)
        {
            try
            {
                return Task.FromResult(work());
            }
            catch (Exception e)
            {
                return Task.FromException<T>(e);
            }
        }

        private ExistenceCheckResult CheckExists(string name)
        {
            var path = Child(name);
            if (File.Exists(path))
            {
                return ExistenceCheckResult.FileExists;
            }
            if (Directory.Exists(path))
            {
                return ExistenceCheckResult.FolderExists;
            }
            return ExistenceCheckResult.NotFound;
        }

        private IFolder GetFolder(string name)
        {
            var path = Child(name);
            if (!Directory.Exists(path))
            {
                throw new DirectoryNotFoundException("Folder not found: " + path);
            }
            return new FileSystemFolder(path);
        }

        private IFile GetFile(string name)
        {
            var path = Child(name);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("File not found: " + path, path);
            }
            return new FileSystemFile(path);
        }

        private IFolder CreateFolder(string name, CreationCollisionOption option)
        {
            var path = Child(name);
            if (Taken(path))
            {
                switch (option)
                {
                    case CreationCollisionOption.GenerateUniqueName:
                        path = UniquePath(name);
                        break;
                    case CreationCollisionOption.ReplaceExisting:
                        Remove(path);
                        break;
                    case CreationCollisionOption.FailIfExists:
                        throw new IOException("Already exists: " + path);
                    case CreationCollisionOption.OpenIfExists:
                        if (File.Exists(path))
                        {
                            throw new IOException("A file has that name: " + path);
                        }
                        return new FileSystemFolder(path);
                    default:
                        throw new ArgumentOutOfRangeException(nameof(option));
                }
            }
            Directory.CreateDirectory(path);
            return new FileSystemFolder(path);
        }

        private IFile CreateFile(string name, CreationCollisionOption option)
        {
            var path = Child(name);
            if (Taken(path))
            {
                switch (option)
                {
                    case CreationCollisionOption.GenerateUniqueName:
                        path = UniquePath(name);
                        break;
                    case CreationCollisionOption.ReplaceExisting:
                        Remove(path);
                        break;
                    case CreationCollisionOption.FailIfExists:
                        throw new IOException("Already exists: " + path);
                    case CreationCollisionOption.OpenIfExists:
                        if (Directory.Exists(path))
                        {
                            throw new IOException("A folder has that name: " + path);
                        }
                        return new FileSystemFile(path);
                    default:
                        throw new ArgumentOutOfRangeException(nameof(option));
                }
            }
            File.WriteAllBytes(path, Array.Empty<byte>());
            return new FileSystemFile(path);
        }

        private string Child(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("A name is needed.", nameof(name));
            }
            return System.IO.Path.Combine(Path, name);
        }

        private static bool Taken(string path)
        {
            return File.Exists(path) || Directory.Exists(path);
        }

        private static void Remove(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            else if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        private string UniquePath(string name)
        {
            var stem = System.IO.Path.GetFileNameWithoutExtension(name);
            var extension = System.IO.Path.GetExtension(name);
            for (var n = 2; ; n++)
            {
                var path = Child(stem + " (" + n + ")" + extension);
                if (!Taken(path))
                {
                    return path;
                }
            }
        }
    }

    /// <summary>A file of the disk.</summary>
    public class FileSystemFile : IFile
    {
        private static readonly Encoding Utf8 = new UTF8Encoding(false);

        /// <summary>The file at that path.</summary>
        public FileSystemFile(string path)
        {
            Path = path;
            Name = System.IO.Path.GetFileName(path);
        }

        /// <inheritdoc/>
        public string Name { get; }

        /// <inheritdoc/>
        public string Path { get; }

        /// <inheritdoc/>
        public Task<string> ReadAllTextAsync()
        {
            return File.ReadAllTextAsync(Path, Utf8);
        }

        /// <inheritdoc/>
        public Task WriteAllTextAsync(string contents)
        {
            return File.WriteAllTextAsync(Path, contents ?? string.Empty, Utf8);
        }
    }
}
