/*
 * Token-bound update job with priority 40, between uninstall (30) and reinstall (45).
 */
namespace GardeLor.App.Core.Model.Jobs
{
    using System;

    public class SmapUpdateJob : SmapChangeJobBase
    {
        public SmapUpdateJob(Guid tokenId) : base(tokenId)
        {
        }

        protected override int GetPriority()
        {
            return 40;
        }
    }
}
