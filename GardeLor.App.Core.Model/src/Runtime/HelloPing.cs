/*
 * Groups active backend tokens, user links, system messages and a dynamic key exchange as settable
 * properties; any may be left null.
 */
using System.Collections.Generic;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Model.SmapToken;

namespace GardeLor.App.Core.Model.Runtime
{
    public class HelloPing
    {
        public IList<BackendTokenDescriptor> ActiveToken { get; set; }
        public IList<UserLink> UserLinks { get; set; }
        public IList<SystemMessage> SystemMessages { get; set; }
        public DynamicCommunicationKeyExchange DynamicKeyExchange { get; set; }
    }
}
