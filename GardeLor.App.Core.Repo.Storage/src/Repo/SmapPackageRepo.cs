/*
 * Stores and removes app definition packages ("smap" packages) as JSON files in the layout that
 * StorageFolders builds, and lists the version folders already on disk. WriteAsync turns the
 * JObject into a JalrefenPackage to find its token, then writes the file only when its serialized
 * text differs from what is already stored. Reads for that comparison and every folder delete run
 * inside CriticalSection.CreateAsync, keyed on a path. DeleteVersions lists the local versions
 * with GetAllVersionTokensInFolder and passes only tokens found there to DeleteSmapVersionAsync,
 * which keeps the active and update versions unless the smap is deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Plugin.File;
using Newtonsoft.Json.Linq;
using NodaTime;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Repo.Storage.Services;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Ensure;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Json;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Repo.Storage.Repo
{
    [Service(typeof(ISmapPackageRepo), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class SmapPackageRepo : AbstractIoRepoBase, ISmapPackageRepo
    {
        /// <summary>
        /// The null checks run after the base constructor has already received the same arguments.
        /// </summary>
        public SmapPackageRepo(IMvxFileStore fileStorage, IMvxFileStoreAsync fileStorageAsync, IJSONFileValidator jsonFileValidator, ILogService logService)
            : base(fileStorage, fileStorageAsync, jsonFileValidator, logService)
        {
            if (fileStorage == null)
            {
                throw new ArgumentNullException(nameof(fileStorage));
            }

            if (fileStorageAsync == null)
            {
                throw new ArgumentNullException(nameof(fileStorageAsync));
            }

            if (jsonFileValidator == null)
            {
                throw new ArgumentNullException(nameof(jsonFileValidator));
            }

            if (logService == null)
            {
                throw new ArgumentNullException(nameof(logService));
            }
        }

        /// <summary>
        /// The definition file path comes from the token's kind folder, its id and its version
        /// folder, so the token must carry a Version (release) or LastUpdate (designer).
        /// </summary>
        public Task<JalrefenPackage> GetAppDefinitionForTokenAsync(TokenDescriptor token)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            var filePath = StorageFolders.GetSmapDefinitionFile(token);
            return ReadJsonAsync<JalrefenPackage>(filePath);
        }

        /// <summary>
        /// Returns null, without writing, when the JSON has no token, because no file path can be
        /// built without one. If the stored file already holds identical text, the write is skipped
        /// and the parsed package is still returned.
        /// </summary>
        public async Task<JalrefenPackage> WriteAsync(JObject smapPackageJObject)
        {
            if (smapPackageJObject == null)
            {
                throw new ArgumentNullException(nameof(smapPackageJObject));
            }

            var smapPackage = CustomJsonConverter.ReadFromJObject<JalrefenPackage>(smapPackageJObject);
            if (smapPackage?.Token == null)
            {
                return null;
            }

            var tokenDescriptor = smapPackage.Token;
            
            var filePath = GetFilePath(tokenDescriptor);
            if (await CheckEqualExistsAsync(filePath, smapPackageJObject).ConfigureAwait(false))
            {
                return smapPackage;
            }
            
            await WriteJObjectAsync(smapPackageJObject, filePath, true).ConfigureAwait(false);
            
            return smapPackage;
        }
        
        /// <summary>
        /// The condition reads !IsDeleted &amp;&amp; (active match || (UpdateToken != null
        /// &amp;&amp; (same Version || same LastUpdate))). So for a deleted smap every requested
        /// version goes, while a live smap keeps its active version and any version sharing the
        /// update token's Version or LastUpdate.
        /// </summary>
        private async Task DeleteSmapVersionAsync(SmapInfo smapInfo, TokenDescriptor versionToken)
        {
            if (!smapInfo.IsDeleted && (versionToken.Match(smapInfo.ActiveToken) || smapInfo.UpdateToken != null && (versionToken.Version == smapInfo.UpdateToken.Version || versionToken.LastUpdate == smapInfo.UpdateToken.LastUpdate)))
            {
                return;
            }

            // The parent of the definition file is the version folder, so the whole version,
            // including its Data subfolder, is removed.
            var directoryName = System.IO.Path.GetDirectoryName(GetFilePath(versionToken));
            var path = EnsureNotNull.For(() => directoryName);

            using (await CriticalSection.CreateAsync(path).ConfigureAwait(false))
            {
                FileStorage.DeleteFolder(path, true);
            }
        }

        /// <summary>
        /// Removes the whole token folder, which holds every version and the Asset folder.
        /// </summary>
        public async Task DeleteSmapAsync(SmapInfo smapInfo)
        {
            if (smapInfo == null)
            {
                throw new ArgumentNullException(nameof(smapInfo));
            }

            var smapFolder = StorageFolders.GetSmapFolder(smapInfo);
            using (await CriticalSection.CreateAsync(smapFolder).ConfigureAwait(false))
            {
                FileStorage.DeleteFolder(smapFolder, true);
            }
        }

        public IList<TokenDescriptor> GetAllVersionTokensInFolder(SmapInfo smapInfo)
        {
            if (smapInfo == null)
            {
                throw new ArgumentNullException(nameof(smapInfo));
            }

            return GetAllVersionTokensInFolder(smapInfo.TokenId, smapInfo.IsPreview);
        }

        /// <summary>
        /// Returns an empty list when the token folder is missing. Each subfolder name becomes one
        /// token. For example, "App/&lt;id&gt;/2.1" has the parent "App/&lt;id&gt;", and removing
        /// parent.Length + 1 characters leaves "2.1".
        /// </summary>
        public IList<TokenDescriptor> GetAllVersionTokensInFolder(Guid tokenId, bool isPreview)
        {
            var result = new List<TokenDescriptor>();
            
            var smapFolder = StorageFolders.GetSmapFolder(tokenId, isPreview);
            if (!FileStorage.FolderExists(smapFolder))
            {
                return result;
            }

            foreach (var folderPath in FileStorage.GetFoldersIn(smapFolder))
            {
                var parent = System.IO.Path.GetDirectoryName(folderPath);
                string folderName;
                if (parent == null)
                {
                    folderName = folderPath;
                }
                else
                {
                    folderName = folderPath.Remove(0, parent.Length + 1);
                }

                // The Asset folder sits beside the version folders, so it is skipped, ignoring
                // case.
                if (StorageFolders.AppFolders.Any(f => folderName.Equals(f, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }

                var tokenDescriptor = new TokenDescriptor
                {
                    TokenId = tokenId, 
                    IsDesignerToken = isPreview,
                };

                if (isPreview)
                {
                    // Designer folders are named by UTC ticks (see GetDesignerVersionString). A
                    // name that does not parse leaves ticks at 0, which gives the minimum DateTime
                    // instant.
                    long.TryParse(folderName, out var ticks);
                    tokenDescriptor.LastUpdate = Instant.FromDateTimeUtc(new DateTime(ticks, DateTimeKind.Utc));
                }
                else
                {
                    tokenDescriptor.Version = new VersionInfo(folderName);
                }

                result.Add(tokenDescriptor);
            }
            
            return result;
        }
        
        
        /// <summary>
        /// Tokens with no matching local folder are skipped.
        /// </summary>
        public async Task DeleteVersions(SmapInfo smapInfo, IEnumerable<TokenDescriptor> versionTokensToDelete)
        {
            if (smapInfo == null)
            {
                throw new ArgumentNullException(nameof(smapInfo));
            }

            if (versionTokensToDelete == null)
            {
                throw new ArgumentNullException(nameof(versionTokensToDelete));
            }

            var localVersionTokens = GetAllVersionTokensInFolder(smapInfo);
            foreach (var tokenDescriptor in versionTokensToDelete)
            {
                if (!localVersionTokens.Any(token => token.Match(tokenDescriptor)))
                {
                    continue;
                }
                
                try
                {
                    await DeleteSmapVersionAsync(smapInfo, tokenDescriptor).ConfigureAwait(false);
                }
                catch (InvalidOperationException)
                {}
            }
        }

        /// <summary>
        /// Compares the exact serialized text, so a change in property order or formatting counts
        /// as different and forces a rewrite. A missing or unreadable file also returns false.
        /// </summary>
        private async Task<bool> CheckEqualExistsAsync(string filePath, JObject smapPackageJObject)
        {
            var smapJObject = await ReadJObjectAsync(filePath).ConfigureAwait(false);
            if (smapJObject == null)
            {
                return false;
            }

            return smapPackageJObject.ToString() == smapJObject.ToString();
        }
        
        /// <summary>
        /// Returns null when the read fails. IO errors and JSON parse errors are logged and also
        /// give null.
        /// </summary>
        private async Task<JObject> ReadJObjectAsync(string filePath)
        {
            using (await CriticalSection.CreateAsync(FileStorage.NativePath(filePath)).ConfigureAwait(false))
            {
                try
                {
                    var readResult = await FileStorageAsync.TryReadTextFileAsync(filePath).ConfigureAwait(false);
                    if (!readResult.OperationSucceeded)
                    {
                        return null;
                    }

                    var jObject = JObject.Parse(readResult.Result);
                    return jObject;
                }
                catch (System.IO.IOException exception)
                {
                    logService.Error(exception);
                    return null;
                }
                catch (Newtonsoft.Json.JsonReaderException exception)
                {
                    logService.Error(exception);
                    return null;
                }
            }
        }

        private static string GetFilePath(TokenDescriptor token)
        {
            var filePath = StorageFolders.GetSmapDefinitionFile(token);
            return filePath;
        }
    }
}
