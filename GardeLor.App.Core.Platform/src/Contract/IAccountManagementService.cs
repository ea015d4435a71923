using GardeLor.App.Core.Model.Runtime;

namespace GardeLor.App.Core.Platform.Contract;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// Interface for managing user accounts on the device
/// </summary>
public interface IAccountManagementService
{

    /// <summary>
    /// Event raised when the accounts on the device have changed.
    /// </summary>
    event EventHandler AccountsChanged;


    /// <summary>
    /// Gets a value indicating whether service has been initialized or not
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is initialized; otherwise, <c>false</c>.
    /// </value>
    bool IsInitialized { get; }

    /// <summary>
    /// Indicates whether the last call was an error, indicating an Connection  Error or Server Error 
    /// </summary>
    bool HasConnectionError { get; set; }
    
    /// <summary>
    /// Removes an account from the device
    /// </summary>
    /// <param name="account">Account to remove from the device</param>
    /// <returns></returns>
    Task UnregisterDeviceForAccountAsync(UserLink account);

    /// <summary>
    /// Gets the account IDs for device.
    /// </summary>
    /// <returns></returns>
    List<UserLink> GetAccountIDsForDevice();
    /// <summary>
    /// Sets the account IDs for device.
    /// </summary>
    /// <param name="accountList">The account list.</param>
    Task SetAccountIDsForDeviceAsync(IEnumerable<UserLink> accountList);
}
