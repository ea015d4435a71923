/*
 * Token-bound reinstall job with priority 45, between update (40) and record upload (50).
 */
namespace GardeLor.App.Core.Model.Jobs
{
    using System;

    public class SmapReinstallJob : SmapChangeJobBase
    {
        public SmapReinstallJob(Guid tokenId) : base(tokenId)
        {
        }

        protected override int GetPriority()
        {
            return 45;
        }
    }
}
