/*
 * Extends the token descriptor with backend data: an open task count and feature permissions,
 * which HasSmapFeatureActivated reads to answer feature queries.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;

namespace GardeLor.App.Core.Model.SmapToken
{
    [DebuggerDisplay("Token {Version}@{TokenId} - {Name}")]
    public class BackendTokenDescriptor : TokenDescriptor
    {
        public int OpenTasksCount { get; set; }
        /// <summary>
        /// Only TaskCreationActivated (the token's task forwarding permission) is known; any other key throws.
        /// </summary>
        public bool HasSmapFeatureActivated(SmapFeatureEnum featureKey)
        {
            switch (featureKey)
            {
                case SmapFeatureEnum.TaskCreationActivated:
                    // A null FeaturePermissions or Tasks yields false through the null-conditional
                    // chain, as does CanForward false.
                    return this.FeaturePermissions?.Tasks?.CanForward == true;

                default:
                    throw new ArgumentOutOfRangeException(nameof(featureKey), featureKey, null);
            }
        }

        public FeaturePermissions FeaturePermissions { get; set; } = new FeaturePermissions();
    }
}
