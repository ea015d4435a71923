/*
 * Install job that also carries a security id; as a subclass of SmapInstallJob it matches any type
 * check for that class.
 */
namespace GardeLor.App.Core.Model.Jobs
{
    using System;

    public class SmapInstallAndRegisterJob : SmapInstallJob
    {
        public SmapInstallAndRegisterJob(Guid tokenId, string securityId = "") : base(tokenId)
        {
            // An omitted id defaults to an empty string; only an explicit null is rejected.
            if(securityId == null)
            {
                throw new ArgumentNullException(nameof(securityId));
            }

            SecurityId = securityId;
        }

        /// <summary>
        ///    Die Sicherheits-Id des registrierten smaps.
        /// </summary>
        public string SecurityId
        {
            get;
        }

        protected override int GetPriority()
        {
            return 100;
        }
    }
}
