/*
 * Data holder for one dynamic key string.
 */
namespace GardeLor.App.Core.Model.Runtime
{
    public class DynamicCommunicationKeyExchange
    {
        public string DynamicKey { get; set; }
    }
}
