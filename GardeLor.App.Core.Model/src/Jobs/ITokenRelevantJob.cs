/*
 * A job tied to a token exposes that token's id.
 */
using System;

namespace GardeLor.App.Core.Model.Jobs
{
    public interface ITokenRelevantJob
    {
        Guid TokenId { get; }
    }
}
