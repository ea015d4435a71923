/*
 * Builds the relative paths for the app's stored files. Released smaps live under "App" and
 * preview or designer smaps under "TestApp", each in a folder named by the token id in the Guid
 * "N" format (32 hex digits, no hyphens). Inside it are one folder per version, holding smap.json
 * and Data/DataRecords/<record id>/, and one Asset folder shared by all versions. The version
 * folder name is the VersionInfo text for released tokens and the LastUpdate UTC ticks for
 * designer tokens, which SmapPackageRepo parses back when it lists the versions.
 */
using System;
using System.IO;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Shared.Ensure;

namespace GardeLor.App.Core.Repo.Storage.Repo
{
    internal static class StorageFolders
    {
        private const string SmapDefinitionFilename = "smap.json";
        private const string TaskRecipientsFilename = "taskRecipients.json";
        public const string SmapDraftDataRecordFileName = "record.json";

        private const string AppIndexFileName = "appIndex.json";

        private const string RuntimeInfoFileName = "runtime.json";
        
        private const string ReleaseAnnouncementsFileName = "releaseAnnouncements.json";
        
        private const string AssetFolderName = "Asset";
        public const string DataFolderName = "Data";
        private const string AppFolderName = "App";

        /// <summary>
        /// SmapPackageRepo uses this to tell non-version subfolders of a smap folder apart from
        /// version folders.
        /// </summary>
        public static readonly string[] AppFolders = { AssetFolderName };
        private const string TestAppFolderName = "TestApp";
        
        private const string MessagesFolderName = "Messages";
        public const string DataRecordsFolderName = "DataRecords";
        
        /// <summary>
        /// Combining a single segment gives just "Messages".
        /// </summary>
        public static string GetMessagesPath()
        {
            return Path.Combine(new[] {MessagesFolderName});
        }
        
        public static string GetMessageFile(Guid messageId)
        {
            return Path.Combine(MessagesFolderName, $"{messageId:N}.json");
        }
        
        public static string GetAppIndexFile()
        {
            return Path.Combine(AppFolderName, AppIndexFileName);
        }
        
        /// <summary>
        /// Uses the same index file name as GetAppIndexFile, but under the preview kind folder.
        /// </summary>
        public static string GetTestSmapIndexFile()
        {
            return Path.Combine(TestAppFolderName, AppIndexFileName);
        }
        
        private static string GetSmapKindFolder(bool isPreview)
        {
            return isPreview ? TestAppFolderName : AppFolderName;
        }
        
        private static string GetSmapKindFolder(SmapInfo smapInfo)
        {
            return smapInfo.IsPreview ? TestAppFolderName : AppFolderName;
        }

        public static string GetSmapFolder(TokenDescriptor token)
        {
            return Path.Combine(GetSmapKindFolder(token.IsDesignerToken), token.TokenId.ToString("N"));
        }
        
        
        public static string GetSmapFolder(SmapInfo smapInfo)
        {
            return Path.Combine(GetSmapKindFolder(smapInfo), smapInfo.TokenId.ToString("N"));
        }
        
        public static string GetSmapFolder(Guid tokenId, bool isPreview = false)
        {
            return Path.Combine(GetSmapKindFolder(isPreview), tokenId.ToString("N"));
        }

        /// <summary>
        /// The tick count of LastUpdate in UTC, for example "638000000000000000". SmapPackageRepo
        /// parses it back with long.TryParse, so the format must stay plain digits.
        /// </summary>
        private static string GetDesignerVersionString(TokenDescriptor token)
        {
            var timestamp = token.LastUpdate.ToDateTimeUtc().Ticks;
            return $"{timestamp}";
        }

        public static string GetSmapCurrentVersionFolder(TokenDescriptor token)
        {
            string versionFolder;
            if (token.IsDesignerToken)
            {
                versionFolder = GetDesignerVersionString(token);
            }
            else
            {
                // A release token's Version is checked through EnsureNotNull.ForArgumentMember,
                // and its ToString text becomes the folder name.
                versionFolder = EnsureNotNull.ForArgumentMember(() => token.Version, null).ToString();
            }

            return Path.Combine(GetSmapFolder(token), versionFolder);
        }

        /// <summary>
        /// Assets hang off the token folder, not the version folder, so all versions share them.
        /// </summary>
        public static string GetSmapAssetsFolder(TokenDescriptor token)
        {
            return Path.Combine(GetSmapFolder(token), AssetFolderName);
        }

        public static string GetSmapAssetsFolder(SmapInfo smapInfo)
        {
            return Path.Combine(GetSmapFolder(smapInfo), AssetFolderName);
        }

        /// <summary>
        /// Uses the default isPreview of false, so this file always resolves under "App".
        /// </summary>
        public static string GetTaskRecipientsFile(Guid tokenId)
        {
            return Path.Combine(GetSmapFolder(tokenId), TaskRecipientsFilename);
        }

        public static string GetSmapAssetsFile(TokenDescriptor token, string fileName)
        {
            // A null file name becomes "", and Path.Combine then returns the assets folder path
            // itself.
            return Path.Combine(GetSmapAssetsFolder(token), fileName ?? "");
        }

        public static string GetSmapAssetsFile(SmapInfo smapInfo, string fileName)
        {
            return Path.Combine(GetSmapAssetsFolder(smapInfo), fileName ?? "");
        }

        public static string GetSmapDefinitionFile(TokenDescriptor token)
        {
            return Path.Combine(GetSmapCurrentVersionFolder(token), SmapDefinitionFilename);
        }

        public static string GetSmapDataFolder(TokenDescriptor token)
        {
            return Path.Combine(GetSmapCurrentVersionFolder(token), DataFolderName);
        }

        public static string GetSmapDataRecordsFolder(TokenDescriptor token)
        {
            return Path.Combine(GetSmapDataFolder(token), DataRecordsFolderName);
        }

        public static string GetSmapDataRecordFolderPath(TokenDescriptor token, Guid dataRecordId)
        {
            // Record folders use the hyphenated "d" Guid format, unlike the "N" format of token
            // folders.
            return Path.Combine(GetSmapDataRecordsFolder(token), $"{dataRecordId:d}");
        }

        public static string GetSmapDraftDataRecordFilePath(TokenDescriptor token, Guid dataRecordId)
        {
            return Path.Combine(GetSmapDataRecordFolderPath(token, dataRecordId), SmapDraftDataRecordFileName);
        }

        public static string GetSmapDataRecordAssetFile(TokenDescriptor token, Guid dataRecordId, Guid fileId)
        {
            return Path.Combine(GetSmapDataRecordFolderPath(token, dataRecordId), $"{fileId:d}");
        }

        /// <summary>
        /// Runtime and release announcement files sit at the storage root, with no folder.
        /// </summary>
        public static string GetRuntimeFile()
        {
            return RuntimeInfoFileName;
        }

        public static string GetReleaseAnnouncementsFilePath()
        {
            return ReleaseAnnouncementsFileName;
        }
    }
}
