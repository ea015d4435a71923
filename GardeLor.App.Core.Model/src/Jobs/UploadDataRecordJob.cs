/*
 * Job that uploads one data record under a token, with priority 50. A null token throws at
 * construction, so TokenId, read through Token, is always available; the record id is not checked,
 * so Guid.Empty is accepted.
 */
namespace GardeLor.App.Core.Model.Jobs
{
    using System;
    using SmapToken;

    public class UploadDataRecordJob : Job, ITokenRelevantJob
    {
        public UploadDataRecordJob(TokenDescriptor token, Guid recordId)
        {
            if(token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            DataRecordId = recordId;
            Token          = token;
        }

        public TokenDescriptor Token { get; }

        public Guid TokenId
        {
            get { return Token.TokenId; }
        }

        public Guid DataRecordId { get; }

        protected override int GetPriority()
        {
            return 50;
        }
    }
}
