namespace GardeLor.App.Core.Platform.Contract
{
   
    using System;
    using System.Threading.Tasks;
    using Model;
    using Model.Runtime;

    /// <summary>
    /// Interface for managing runtime information for the device
    /// </summary>
    public interface IRuntimeInitializer
    {
        /// <summary>
        /// Gets or creates the runtime Id, supporting historical values
        /// </summary>
        /// <returns>The runtime id, the same value as <see cref="RuntimeInstance"/>.RuntimeId.</returns>
        Task<Guid> GetOrCreateRuntimeIdAsync();

        /// <summary>
        /// Gets the runtime instance from the underlying storage or a default
        /// instance if this is not defined yet
        /// </summary>
        /// <param name="forceRecentInformations">specify if it is required to update the  informations to the current state</param>
        /// <returns>Returns the runtime settings from the settings storage or a default instance of the settings
        /// if this is not defined yet</returns>
        Task<RuntimeInstance> GetOrCreateInstanceAsync(bool forceRecentInformations = false);


        /// <summary>
        /// Gets the security key for encrypting and decrypting the communication
        /// </summary>
        /// <returns></returns>
        Task<string> GetSecurityKeyAsync();

        /// <summary>
        /// Resets the security key to the static level
        /// </summary>
        Task<string> ResetStaticKeyAsync();

        /// <summary>
        /// Will prepare using a dynamic security key
        /// </summary>
        /// <param name="keyExchange">The key exchange information</param>
        void SetDynamicKey(DynamicCommunicationKeyExchange keyExchange);


        /// <summary>
        /// Gets the static security key
        /// </summary>
        /// <returns></returns>
        Task<string> GetStaticSecurityKeyAsync();
    }
}
