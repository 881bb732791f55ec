// Replacement of PCLStorage (not served) over System.IO: only the members the app calls.
// LocalStorage is the app's data folder: $XDG_DATA_HOME (or ~/.local/share)/SELDENOR.Mobile.Vote.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PCLStorage
{
    public enum FileAccess { Read, ReadAndWrite }

    public enum CreationCollisionOption { GenerateUniqueName, ReplaceExisting, FailIfExists, OpenIfExists }

    public enum ExistenceCheckResult { NotFound, FileExists, FolderExists }

    public interface IFile
    {
        string Name { get; }
        string Path { get; }
        Task<Stream> OpenAsync(FileAccess fileAccess);
        Task DeleteAsync();
    }

    public interface IFolder
    {
        string Name { get; }
        string Path { get; }
        Task<IList<IFile>> GetFilesAsync();
        Task<IFile> GetFileAsync(string name);
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option);
        Task<IFolder> GetFolderAsync(string name);
        Task<ExistenceCheckResult> CheckExistsAsync(string name);
    }

    public class FileSystem
    {
        public static FileSystem Current { get; } = new FileSystem();

        public IFolder LocalStorage => new FileSystemFolder(System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SELDENOR.Mobile.Vote"));
    }

    internal class FileSystemFile : IFile
    {
        public FileSystemFile(string path)
        {
            Path = path;
        }

        public string Name => System.IO.Path.GetFileName(Path);

        public string Path { get; }

        public Task<Stream> OpenAsync(FileAccess fileAccess) => Task.FromResult<Stream>(fileAccess == FileAccess.Read
            ? File.OpenRead(Path)
            : new FileStream(Path, FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite));

        public Task DeleteAsync()
        {
            File.Delete(Path);
            return Task.CompletedTask;
        }
    }

    internal class FileSystemFolder : IFolder
    {
        public FileSystemFolder(string path)
        {
            Path = path;
            Directory.CreateDirectory(path);
        }

        public string Name => System.IO.Path.GetFileName(Path);

        public string Path { get; }

        public Task<IList<IFile>> GetFilesAsync() =>
            Task.FromResult<IList<IFile>>(Directory.GetFiles(Path).Select(f => (IFile)new FileSystemFile(f)).ToList());

        public Task<IFile> GetFileAsync(string name)
        {
            var path = System.IO.Path.Combine(Path, name);
            if (!File.Exists(path)) { throw new FileNotFoundException(path); }
            return Task.FromResult<IFile>(new FileSystemFile(path));
        }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
        {
            var path = System.IO.Path.Combine(Path, desiredName);
            if (File.Exists(path) && option == CreationCollisionOption.FailIfExists) { throw new IOException(path + " exists"); }
            // GenerateUniqueName falls into this branch and empties an existing file of that name,
            // where PCLStorage would create a new file with a number added to the name.
            if (option != CreationCollisionOption.OpenIfExists || !File.Exists(path))
            {
                File.WriteAllBytes(path, new byte[0]);
            }
            return Task.FromResult<IFile>(new FileSystemFile(path));
        }

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option)
        {
            var path = System.IO.Path.Combine(Path, desiredName);
            // FailIfExists and GenerateUniqueName are not checked, so an existing folder is simply
            // opened, where PCLStorage throws or picks a new numbered name.
            if (Directory.Exists(path) && option == CreationCollisionOption.ReplaceExisting)
            {
                Directory.Delete(path, true);
            }
            return Task.FromResult<IFolder>(new FileSystemFolder(path));
        }

        public Task<IFolder> GetFolderAsync(string name)
        {
            var path = System.IO.Path.Combine(Path, name);
            if (!Directory.Exists(path)) { throw new DirectoryNotFoundException(path); }
            return Task.FromResult<IFolder>(new FileSystemFolder(path));
        }

        public Task<ExistenceCheckResult> CheckExistsAsync(string name)
        {
            var path = System.IO.Path.Combine(Path, name);
            return Task.FromResult(File.Exists(path) ? ExistenceCheckResult.FileExists
                : Directory.Exists(path) ? ExistenceCheckResult.FolderExists : ExistenceCheckResult.NotFound);
        }
    }
}
