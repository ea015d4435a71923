/*
 * Full-screen editor for a single input brick, backed by the brick module that the base class
 * loads. Every property reads from and writes to that module; while none is loaded, getters fall
 * back to null, empty text or zero, and setters drop the write. Once the module is loaded, its
 * change event triggers a refresh of all bound properties, so changes made through the module
 * appear in the view. Reset is offered only while there is text, and clears the module only after
 * the user confirms.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel.InputBrick
{
  [Service(typeof(InputBrickFullScreenViewModel))]
  public class InputBrickFullScreenViewModel : AbstractBrickDetailViewModel<InputBrickModule>
  {
    private AsyncCommand resetCommand;

    public InputBrickFullScreenViewModel(IMvxNavigationService navigationService, ILogService logService, IUserDialogs userDialogs, ISmapModuleCache smapModuleCache)
        : base(navigationService, logService, userDialogs, smapModuleCache)
    {
      if (navigationService == null)
        throw new ArgumentNullException(nameof(navigationService));

      if (logService == null)
        throw new ArgumentNullException(nameof(logService));

      if (userDialogs == null)
        throw new ArgumentNullException(nameof(userDialogs));

      if (smapModuleCache == null)
        throw new ArgumentNullException(nameof(smapModuleCache));
    }

    /// <summary>
    /// False both when no module is loaded and when the brick's line-break mode is anything other
    /// than AllowLineBreaks.
    /// </summary>
    public bool AllowLineBreaks => BrickModule != null && Model.Definition.InputBrick.LineBreakModeEnum.AllowLineBreaks == BrickModule.Brick.LineBreakMode;
    public string BrickHeader => BrickModule?.Brick.Label ?? string.Empty;
    public int MaxCharLength => BrickModule?.Brick.MaxCharLength ?? 0;
    public string Placeholder => BrickModule?.Brick.Placeholder ?? string.Empty;

    [DependsOn(nameof(Value))]
    public AsyncCommand ResetCommand => resetCommand ?? (resetCommand = new AsyncCommand(Reset, CanReset));

    public string ResetCommandText => AppResources.InputBrickFullScreenView_NavBarButtonItem_Delete;

    private bool CanReset()
    {
      // Null and empty text both disable the reset command.
      return !Value.IsNullOrEmpty();
    }

    public int? CursorPosition
    {
      get => BrickModule?.CursorPosition;
      set
      {
        if (BrickModule != null)
        {
          BrickModule.CursorPosition = value;
        }
      }
    }

    public int? SelectionLength
    {
      get => BrickModule?.SelectionLength;
      set
      {
        if (BrickModule != null)
        {
          BrickModule.SelectionLength = value;
        }
      }
    }

    public global::GardeLor.App.Core.Services.BrickModules.InputBrickModule.Selection CurrentSelection
    {
      get => BrickModule?.CurrentSelection;
      set
      {
        if (BrickModule != null)
        {
          BrickModule.CurrentSelection = value;
        }
      }
    }

    public string Value
    {
      get => BrickModule?.Value;
      set
      {
        if (BrickModule != null)
        {
          BrickModule.Value = value;
        }
      }
    }

    protected override void BrickModuleLoaded()
    {
      if (BrickModule != null)
      {
        // Subscribed here and not in the constructor, because BrickModule can still be null until
        // the base class reports it loaded.
        BrickModule.BrickModuleChanged += RaiseAllPropertiesChangedWithoutWait;
      }
    }

    private async Task Reset()
    {
      // Declining leaves the text untouched; confirming still does nothing if the module has gone
      // in the meantime.
      if (!await userDialogs.ConfirmAsync(Messages.ConfirmInputBrickReset))
      {
        return;
      }

      BrickModule?.Reset();
    }
  }
}
