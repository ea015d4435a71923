/*
 * Wraps one linked account as a list item and offers a command that asks the account management
 * service to unregister this device for that account. The button title is read from the localized
 * resources on every access.
 */
using System;
using System.Threading.Tasks;
using FluentResults;
using GardeLor.App.Core.Model.Runtime;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Shared.Command;

namespace GardeLor.App.Core.Runtime.ViewModel.Account
{
  public class AccountItemViewModel
  {
    readonly IAccountManagementService accountManagementService;
    AsyncCommand deregisterAccountCommand;

    public AccountItemViewModel(UserLink account, IAccountManagementService accountManagementService)
    {
      this.Account = account ?? throw new ArgumentNullException(nameof(account));
      this.accountManagementService = accountManagementService ?? throw new ArgumentNullException(nameof(accountManagementService));
    }

    public UserLink Account { get; }

    /// <summary>
    /// Created on first read and reused afterwards, so every binding shares one command instance.
    /// </summary>
    public AsyncCommand DeregisterAccountCommand => deregisterAccountCommand ?? (deregisterAccountCommand = new AsyncCommand(DeregisterAsync));

    public string UnlinkAccountButton_Title => Shared.Localization.AppResources.Accounts_UnlinkAccountBtn_Title;

    Task DeregisterAsync()
    {
      return accountManagementService.UnregisterDeviceForAccountAsync(this.Account);
    }
  }
}
