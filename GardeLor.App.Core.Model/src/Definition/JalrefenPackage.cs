/*
 * Pairs a backend token with a definition; both are marked Required.Always, so JSON that lacks
 * either one fails to deserialize.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition
{
    public class JalrefenPackage
    {
        /// <summary>
        /// A null argument throws ArgumentNullException, and the properties are get-only, so the
        /// pair cannot change after construction.
        /// </summary>
        public JalrefenPackage(BackendTokenDescriptor token, JalrefenDefinition definition)
        {
            if (token == null) throw new ArgumentNullException(nameof(token));
            if (definition == null) throw new ArgumentNullException(nameof(definition));
            Token = token;
            Definition = definition;
        }

        [JsonProperty(Required = Required.Always)]
        public BackendTokenDescriptor Token { get; }

        [JsonProperty(Required = Required.Always)]
        public JalrefenDefinition Definition { get; }
    }
}
