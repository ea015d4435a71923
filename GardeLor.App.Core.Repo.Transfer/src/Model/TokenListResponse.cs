/*
 * A generic wrapper for a token list, constrained to TokenDescriptor types; Tokens stays null
 * until something assigns it.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

using GardeLor.App.Core.Model.SmapToken;

namespace GardeLor.App.Core.Repo.Transfer.Model;

public class TokenListResponse<TToken>
    where TToken : TokenDescriptor
{
    [SuppressMessage( "Microsoft.Design", "CA1002:DoNotExposeGenericLists" )]
    public List<TToken> Tokens { get; set; }
}
