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
        private readonly string path;

        /// <summary>The folder at that path.</summary>
        public FileSystemFolder(string path)
        {
            this.path = path;
        }

        /// <inheritdoc/>
        public Task<ExistenceCheckResult> CheckExistsAsync(string name)
        {
            var child = Path.Combine(path, name);
            return Task.FromResult(File.Exists(child) ? ExistenceCheckResult.FileExists
                : Directory.Exists(child) ? ExistenceCheckResult.FolderExists
                : ExistenceCheckResult.NotFound);
        }

        /// <inheritdoc/>
        public Task<IFolder> GetFolderAsync(string name)
        {
            var child = Path.Combine(path, name);
            return Directory.Exists(child)
                ? Task.FromResult<IFolder>(new FileSystemFolder(child))
                : Task.FromException<IFolder>(new DirectoryNotFoundException("Folder not found: " + child));
        }

        /// <inheritdoc/>
        public Task<IFile> GetFileAsync(string name)
        {
            var child = Path.Combine(path, name);
            return File.Exists(child)
                ? Task.FromResult<IFile>(new FileSystemFile(child))
                : Task.FromException<IFile>(new FileNotFoundException("File not found: " + child, child));
        }

        /// <inheritdoc/>
        public Task<IFolder> CreateFolderAsync(string name, CreationCollisionOption option)
        {
            // The option is not read and whatever stands under the name, file or folder, is always
            // removed first; PCLStorage's own folder honours the option it is given, and also
            // offers failing on, opening or renaming around a taken name.
            var child = Replace(name);
            Directory.CreateDirectory(child);
            return Task.FromResult<IFolder>(new FileSystemFolder(child));
        }

        /// <inheritdoc/>
        public Task<IFile> CreateFileAsync(string name, CreationCollisionOption option)
        {
            var child = Replace(name);
            File.WriteAllBytes(child, Array.Empty<byte>());
            return Task.FromResult<IFile>(new FileSystemFile(child));
        }

        /// <summary>Removes what stands under the name (ReplaceExisting), giving its path.</summary>
        private string Replace(string name)
        {
            var child = Path.Combine(path, name);
            if (Directory.Exists(child))
            {
                Directory.Delete(child, true);
            }
            else if (File.Exists(child))
            {
                File.Delete(child);
            }
            return child;
        }
    }

    /// <summary>A file of the disk.</summary>
    public class FileSystemFile : IFile
    {
        private static readonly Encoding Utf8 = new UTF8Encoding(false);
        private readonly string path;

        /// <summary>The file at that path.</summary>
        public FileSystemFile(string path)
        {
            this.path = path;
        }

        /// <inheritdoc/>
        public Task<string> ReadAllTextAsync()
        {
            return File.ReadAllTextAsync(path, Utf8);
        }

        /// <inheritdoc/>
        public Task WriteAllTextAsync(string contents)
        {
            return File.WriteAllTextAsync(path, contents, Utf8);
        }
    }
}
