/*
 * Data holder for one static key string.
 */
namespace GardeLor.App.Core.Model.Runtime
{
    public class StaticCommunicationKeyExchange
    {
        public string StaticKey { get; set; }
    }
}
