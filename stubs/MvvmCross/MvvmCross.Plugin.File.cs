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
