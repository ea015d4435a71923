/*
 * Job that deletes one data record under a token, with priority 10. The token is required, and
 * TokenId reads through it to satisfy ITokenRelevantJob; JobType exposes the name RecordDeleteJob.
 */
namespace GardeLor.App.Core.Model.Jobs
{
    using System;
    using SmapToken;

    public class RecordDeleteJob : Job, ITokenRelevantJob
    {
        public const string JobType = "RecordDeleteJob";

        public RecordDeleteJob(TokenDescriptor token, Guid dataRecordId)
        {
            if(token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            Token          = token;
            DataRecordId = dataRecordId;
        }


        public TokenDescriptor Token { get; }
        public Guid DataRecordId { get; }

        public Guid TokenId
        {
            get { return Token.TokenId; }
        }

        protected override int GetPriority()
        {
            return 10;
        }
    }
}
