/*
 * Parses the token query value of a URI into typed parameters for two cases: app start, where the
 * token is optional, and install, where it is required and a secid value is also read.
 */
using System;
using GardeLor.App.Core.Shared.Exception;

namespace GardeLor.App.Core.Model.Parameter
{
    public sealed class AppStartParameter : IBaseParameter
    {
        public Guid? TokenId
        {
            get;
        }

        internal AppStartParameter(Uri uri)
        {
            var tokenId = ProtocolParser.GetParameterValue(uri, "token");
            // A missing or non-GUID token leaves TokenId null instead of failing.
            if (Guid.TryParse(tokenId, out Guid tokenIdGuid))
            {
                TokenId = tokenIdGuid;
                return;
            }

            // Its okay if the tokenid is not set
        }
    }

    public sealed class InstallParameter : IBaseParameter
    {
        public Guid TokenId
        {
            get;
        }

        public string SecurityId
        {
            get;
        }

        internal InstallParameter(Uri uri)
        {
            var tokenId = ProtocolParser.GetParameterValue(uri, "token");
            if (Guid.TryParse(tokenId, out Guid tokenIdGuid))
            {
                TokenId = tokenIdGuid;
            }
            else
            {
                // Unlike app start, a missing or malformed token throws here.
                throw new SmapUriParsingException("Could not read Token id");
            }

            SecurityId = ProtocolParser.GetParameterValue(uri, "secid");
        }
    }
}
