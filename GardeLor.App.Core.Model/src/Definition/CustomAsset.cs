/*
 * Describes an asset found by URI, whose local file name comes from ToMd5Hash of the URI text, so
 * equal URIs give the same file name; a null URI gives a null name.
 */
using NodaTime;
using GardeLor.App.Core.Shared.Security;
using System;

namespace GardeLor.App.Core.Model.Definition
{
    public class CustomAsset : IAsset
    {
        public Instant LastModified { get; set; }
        public string ContentType { get; set; }

        public Uri AssetUri { get; set; }

        public string FileName {
            get
            {
                if (AssetUri == null) return null;

                return $"{AssetUri.ToString().ToMd5Hash()}.asset";
            }
        }
    }
}
