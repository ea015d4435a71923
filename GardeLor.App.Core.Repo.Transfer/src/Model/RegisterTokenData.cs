/*
 * Pairs a token Guid with a security id string. Both are set only by the constructor, which
 * rejects a null security id but accepts an empty one.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Newtonsoft.Json;

namespace GardeLor.App.Core.Repo.Transfer.Model;

[SuppressMessage( "Microsoft.Design", "CA1054:UriParametersShouldNotBeStrings" )]
public class RegisterTokenData
{
    public RegisterTokenData(Guid tokenId, string secId)
    {
        if(secId == null)
        {
            throw new ArgumentNullException(nameof(secId));
        }

        this.TokenId = tokenId;
        this.SecId   = secId;
    }

    public Guid TokenId { get; }

    public string SecId { get; }
}
