/*
 * Declares asynchronous creation of a data record title from a token and a point in time.
 */
using System.Threading.Tasks;
using NodaTime;
using GardeLor.App.Core.Model.SmapToken;

namespace GardeLor.App.Core.Repo.Storage.Repo.DataRecord
{
    public interface IDataRecordTitleGenerator
    {
        Task<string> GenerateAsync(TokenDescriptor token, Instant instant);
    }
}
