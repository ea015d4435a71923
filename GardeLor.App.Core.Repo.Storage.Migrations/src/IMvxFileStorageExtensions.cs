/*
 * Enumerates every file path under a folder of the MvvmCross file store, depth first. Each
 * subfolder's files, found recursively, come before the files directly in the folder. Because the
 * method is an iterator, the null checks and all store calls run only once the result is
 * enumerated.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Plugin.File;

namespace GardeLor.App.Core.Repo.Storage.Migrations
{
    public static class IMvxFileStorageExtensions
    {
        public static IEnumerable<string> GetFilesInRecursive(this IMvxFileStore fileStore, string path)
        {
            if (fileStore == null)
            {
                throw new ArgumentNullException(nameof(fileStore));
            }

            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            foreach (string subPath in fileStore.GetFoldersIn(path))
            {
                foreach (string file in fileStore.GetFilesInRecursive(subPath))
                {
                    yield return file;
                }
            }

            foreach (string file in fileStore.GetFilesIn(path))
            {
                yield return file;
            }
        }
    }
}
