/*
 * Token-bound uninstall job with priority 30, below update (40) and above runtime sync (25).
 */
namespace GardeLor.App.Core.Model.Jobs
{
    using System;

    public class SmapUninstallJob : SmapChangeJobBase
    {
        public SmapUninstallJob(Guid tokenId) : base(tokenId)
        {
        }

        protected override int GetPriority()
        {
            return 30;
        }
    }
}
