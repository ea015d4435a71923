/*
 * Base for token-bound change jobs, holding only the token id, which is set once at construction.
 */
namespace GardeLor.App.Core.Model.Jobs
{
    using System;

    public abstract class SmapChangeJobBase : Job, ITokenRelevantJob
    {
        protected SmapChangeJobBase(Guid tokenId)
        {
            TokenId = tokenId;
        }

        public Guid TokenId
        {
            get;
        }
    }
}
