// Stand-in for the unserved library MvvmCross: only the members GardeLor calls, written from its callers.
#nullable enable annotations
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace MvvmCross.Plugin.File
{
    public class TryResult<T> { public bool OperationSucceeded { get; set; } public T Result { get; set; } = default!; }
    /// <summary>
    /// The MvvmCross interface also declares TryReadBinaryFile, the byte-sequence WriteFile,
    /// OpenRead and OpenWrite. This stub leaves them on MvxFileStore only, so callers holding an
    /// IMvxFileStore cannot reach them.
    /// </summary>
    public interface IMvxFileStore
    {
        string NativePath(string path);
        bool Exists(string path); bool FolderExists(string folderPath);
        void EnsureFolderExists(string folderPath);
        IEnumerable<string> GetFilesIn(string folderPath); IEnumerable<string> GetFoldersIn(string folderPath);
        void DeleteFile(string path); void DeleteFolder(string folderPath, bool recursive);
        bool TryCopy(string from, string to, bool overwrite);
        bool TryMove(string from, string to, bool overwrite);
        bool TryReadTextFile(string path, out string contents);
        void WriteFile(string path, string contents);
    }
    public interface IMvxFileStoreAsync
    {
        Task<TryResult<string>> TryReadTextFileAsync(string path);
        Task<TryResult<byte[]>> TryReadBinaryFileAsync(string path);
        Task WriteFileAsync(string path, string contents);
        Task WriteFileAsync(string path, IEnumerable<byte> contents);
        Task WriteFileAsync(string path, Func<System.IO.Stream, Task> writeMethod);
        Task<bool> TryReadBinaryFileAsync(string path, Func<System.IO.Stream, Task<bool>> readMethod);
    }
}

namespace MvvmCross.Plugin.File
{
    using System.IO;
    using System.Linq;

    /// <summary>
    /// File store on real files below a root folder. A relative path is taken relative to the root;
    /// a rooted path (as returned by NativePath, GetFilesIn, GetFoldersIn) is used as it is.
    /// GetFilesIn/GetFoldersIn return full paths, as MvvmCross's file store does. Writes create the
    /// parent folder when it is missing. TryCopy/TryMove/TryRead* report failure instead of throwing.
    /// </summary>
    public class MvxFileStore : IMvxFileStore, IMvxFileStoreAsync
    {
        public MvxFileStore(string rootFolder)
        {
            if (string.IsNullOrEmpty(rootFolder)) throw new ArgumentNullException(nameof(rootFolder));
            RootFolder = Path.GetFullPath(rootFolder);
            Directory.CreateDirectory(RootFolder);
        }

        public string RootFolder { get; }

        /// <summary>Raised when a Try* member swallows an exception.</summary>
        public event EventHandler<Exception>? OperationFailed;

        protected string FullPath(string path)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            return Path.IsPathRooted(path) ? path : Path.Combine(RootFolder, path);
        }

        public string NativePath(string path) => FullPath(path);

        public bool Exists(string path) => System.IO.File.Exists(FullPath(path));

        public bool FolderExists(string folderPath) => Directory.Exists(FullPath(folderPath));

        public void EnsureFolderExists(string folderPath) => Directory.CreateDirectory(FullPath(folderPath));

        public IEnumerable<string> GetFilesIn(string folderPath) => Directory.GetFiles(FullPath(folderPath));

        public IEnumerable<string> GetFoldersIn(string folderPath) => Directory.GetDirectories(FullPath(folderPath));

        public void DeleteFile(string path)
        {
            var full = FullPath(path);
            if (System.IO.File.Exists(full)) System.IO.File.Delete(full);
        }

        public void DeleteFolder(string folderPath, bool recursive) => Directory.Delete(FullPath(folderPath), recursive);

        /// <summary>
        /// MvvmCross's TryCopy catches any exception and logs it. This stub returns false only for
        /// I/O, access, argument and not-supported errors and lets other exceptions through. It
        /// also creates the target's parent folder before copying.
        /// </summary>
        public bool TryCopy(string from, string to, bool overwrite)
        {
            try
            {
                var fullTo = FullPath(to);
                EnsureParent(fullTo);
                System.IO.File.Copy(FullPath(from), fullTo, overwrite);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                Fail(e);
                return false;
            }
        }

        public bool TryMove(string from, string to, bool overwrite)
        {
            try
            {
                var fullTo = FullPath(to);
                EnsureParent(fullTo);
                System.IO.File.Move(FullPath(from), fullTo, overwrite);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                Fail(e);
                return false;
            }
        }

        public bool TryReadTextFile(string path, out string contents)
        {
            contents = null!;
            var full = FullPath(path);
            if (!System.IO.File.Exists(full)) return false;
            try
            {
                contents = System.IO.File.ReadAllText(full);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Fail(e);
                return false;
            }
        }

        public bool TryReadBinaryFile(string path, out byte[] contents)
        {
            contents = null!;
            var full = FullPath(path);
            if (!System.IO.File.Exists(full)) return false;
            try
            {
                contents = System.IO.File.ReadAllBytes(full);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Fail(e);
                return false;
            }
        }

        public void WriteFile(string path, string contents)
        {
            var full = FullPath(path);
            EnsureParent(full);
            System.IO.File.WriteAllText(full, contents ?? string.Empty);
        }

        public void WriteFile(string path, IEnumerable<byte> contents)
        {
            var full = FullPath(path);
            EnsureParent(full);
            System.IO.File.WriteAllBytes(full, contents?.ToArray() ?? Array.Empty<byte>());
        }

        public Stream OpenRead(string path) => System.IO.File.OpenRead(FullPath(path));

        public Stream OpenWrite(string path)
        {
            var full = FullPath(path);
            EnsureParent(full);
            return new FileStream(full, FileMode.Create, FileAccess.Write, FileShare.None);
        }

        public async Task<TryResult<string>> TryReadTextFileAsync(string path)
        {
            var full = FullPath(path);
            if (!System.IO.File.Exists(full)) return new TryResult<string> { OperationSucceeded = false };
            try
            {
                return new TryResult<string> { OperationSucceeded = true, Result = await System.IO.File.ReadAllTextAsync(full).ConfigureAwait(false) };
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Fail(e);
                return new TryResult<string> { OperationSucceeded = false };
            }
        }

        public async Task<TryResult<byte[]>> TryReadBinaryFileAsync(string path)
        {
            var full = FullPath(path);
            if (!System.IO.File.Exists(full)) return new TryResult<byte[]> { OperationSucceeded = false };
            try
            {
                return new TryResult<byte[]> { OperationSucceeded = true, Result = await System.IO.File.ReadAllBytesAsync(full).ConfigureAwait(false) };
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Fail(e);
                return new TryResult<byte[]> { OperationSucceeded = false };
            }
        }

        public async Task<bool> TryReadBinaryFileAsync(string path, Func<Stream, Task<bool>> readMethod)
        {
            if (readMethod == null) throw new ArgumentNullException(nameof(readMethod));
            var full = FullPath(path);
            if (!System.IO.File.Exists(full)) return false;
            try
            {
                using var stream = System.IO.File.OpenRead(full);
                return await readMethod(stream).ConfigureAwait(false);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Fail(e);
                return false;
            }
        }

        public async Task WriteFileAsync(string path, string contents)
        {
            var full = FullPath(path);
            EnsureParent(full);
            await System.IO.File.WriteAllTextAsync(full, contents ?? string.Empty).ConfigureAwait(false);
        }

        public async Task WriteFileAsync(string path, IEnumerable<byte> contents)
        {
            var full = FullPath(path);
            EnsureParent(full);
            await System.IO.File.WriteAllBytesAsync(full, contents?.ToArray() ?? Array.Empty<byte>()).ConfigureAwait(false);
        }

        public async Task WriteFileAsync(string path, Func<Stream, Task> writeMethod)
        {
            if (writeMethod == null) throw new ArgumentNullException(nameof(writeMethod));
            using var stream = OpenWrite(path);
            await writeMethod(stream).ConfigureAwait(false);
        }

        private static void EnsureParent(string fullPath)
        {
            var directory = Path.GetDirectoryName(fullPath);
            if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
        }

        private void Fail(Exception e)
        {
            var handler = OperationFailed;
            if (handler != null) handler(this, e);
            else System.Diagnostics.Trace.TraceWarning($"MvxFileStore: {e.GetType().Name}: {e.Message}");
        }
    }
}
