/*
 * Token descriptor that also carries a security id string.
 */
using Newtonsoft.Json;

namespace GardeLor.App.Core.Model.SmapToken
{
    public class DemoTokenDescriptor : TokenDescriptor
    {
        public string SecurityId { get; set; }
    }
}
