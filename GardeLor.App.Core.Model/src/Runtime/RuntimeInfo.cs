/*
 * Pairs a runtime id with a static key string.
 */
using System;

namespace GardeLor.App.Core.Model.Runtime
{
    public class RuntimeInfo
    {
        public Guid RuntimeId { get; set; }
        public string StaticKey { get; set; }
    }
}
