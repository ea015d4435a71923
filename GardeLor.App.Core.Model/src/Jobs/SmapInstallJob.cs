/*
 * Token-bound install job with priority 100, the highest value here, shared with
 * SmapInstallAndRegisterJob.
 */
namespace GardeLor.App.Core.Model.Jobs
{
    using System;

    public class SmapInstallJob : SmapChangeJobBase
    {
        public SmapInstallJob(Guid tokenId) : base(tokenId)
        {
        }

        protected override int GetPriority()
        {
            return 100;
        }
    }
}
