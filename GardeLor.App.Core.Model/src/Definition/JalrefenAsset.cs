/*
 * Describes an asset identified by a GUID, with size, checksum and content type, and maps a few
 * known content types to an icon category for display.
 */
using NodaTime;
using Newtonsoft.Json;
using System;

namespace GardeLor.App.Core.Model.Definition
{
    public class JalrefenAsset : IAsset
    {
        /// <summary>
        /// Unique identifier for this asset.
        /// </summary>
        public Guid AssetId { get; set; }
        public string Description { get; set; }
        public ulong Size { get; set; }
        public Instant LastModified { get; set; }
        public string CheckSum { get; set; }
        public string ContentType { get; set; }

        /// <summary>
        /// The "d" format writes the GUID as hyphenated hex groups without braces, so the name is
        /// those 36 characters followed by .asset.
        /// </summary>
        public string FileName => $"{AssetId:d}.asset";


        /// <summary>
        /// Derived from ContentType and never serialized; the match is exact and case-sensitive, so
        /// another spelling, an unlisted type or a null ContentType all give Unknown.
        /// </summary>
        [JsonIgnore]
        public ContentTypeIconEnum ContentTypeIcon
        {
            get
            {
                switch (ContentType)
                {
                    case "application/vnd.openxmlformats-officedocument.wordprocessingml.document":
                    case "application/msword":
                        return ContentTypeIconEnum.DOC;
                    case "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet":
                    case "application/vnd.ms-excel":
                        return ContentTypeIconEnum.XLS;
                    case "application/pdf":
                        return ContentTypeIconEnum.PDF;
                    default:
                        return ContentTypeIconEnum.Unknown;
                }
            }

        }
    }
}
