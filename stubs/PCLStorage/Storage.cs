// Replacement for the PCLStorage library (PCLStorage): IFolder, IFile and their options, over System.IO.
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>What CheckExistsAsync found under a name.</summary>
    public enum ExistenceCheckResult
    {
        NotFound,
        FileExists,
        FolderExists
    }

    /// <summary>What to do when the name to create is already taken.</summary>
    public enum CreationCollisionOption
    {
        /// <summary>Replace what is there (a folder comes back empty, a file empty).</summary>
        ReplaceExisting
    }

    /// <summary>A folder.</summary>
    public interface IFolder
    {
        /// <summary>Whether a file or folder of that name is in this folder.</summary>
        Task<ExistenceCheckResult> CheckExistsAsync(string name);

        /// <summary>The subfolder of that name; fails with DirectoryNotFoundException when missing.</summary>
        Task<IFolder> GetFolderAsync(string name);

        /// <summary>The file of that name; fails with FileNotFoundException when missing.</summary>
        Task<IFile> GetFileAsync(string name);

        /// <summary>Creates a subfolder, handling a taken name as the option says.</summary>
        Task<IFolder> CreateFolderAsync(string name, CreationCollisionOption option);

        /// <summary>Creates an empty file, handling a taken name as the option says.</summary>
        Task<IFile> CreateFileAsync(string name, CreationCollisionOption option);
    }

    /// <summary>A file.</summary>
    public interface IFile
    {
        /// <summary>The file's contents as UTF-8 text.</summary>
        Task<string> ReadAllTextAsync();

        /// <summary>Replaces the file's contents with the text (UTF-8).</summary>
        Task WriteAllTextAsync(string contents);
    }
}
