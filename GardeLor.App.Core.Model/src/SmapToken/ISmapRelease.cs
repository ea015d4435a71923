/*
 * Pairs a token id with a VersionInfo that is never null.
 */
using System;
using JetBrains.Annotations;
using GardeLor.App.Core.Shared;

namespace GardeLor.App.Core.Model.SmapToken
{
    [PublicAPI]
    public interface ISmapRelease
    {
        Guid TokenId { get; set; }

        [NotNull]
        VersionInfo Version { get; set; }
    }
}
