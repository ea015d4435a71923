/*
 * Detail-page base that takes a module descriptor in Prepare, then on Initialize gets the cached
 * smap module and resolves the brick module of the requested type. It finds that module through
 * the nearest BrickModuleDescriptor in the descriptor's Parent chain. Once BrickModule is set, the
 * synchronous and then the asynchronous loaded hooks run for subclasses. Any load failure is
 * logged and the page closes, with an optional alert for not-found and smap exceptions. SaveState
 * turns the descriptor into JSON and ReloadState writes it back.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.Json;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    /// <summary>
    /// Shortcut for detail pages whose descriptor type is plain BrickModuleDescriptor.
    /// </summary>
    public abstract class AbstractBrickDetailViewModel<TBrickModule>
        : AbstractBrickDetailViewModel<TBrickModule, BrickModuleDescriptor> where TBrickModule : class, IBrickModule
    {
        protected AbstractBrickDetailViewModel(IMvxNavigationService navigationService, ILogService logService,
            IUserDialogs userDialogs, ISmapModuleCache smapModuleCache) : base(navigationService, logService, userDialogs, smapModuleCache)
        {
        }
    }

    public abstract class AbstractBrickDetailViewModel<TBrickModule, TDescriptor>
        : BaseViewModel<TDescriptor> where TBrickModule : class, IBrickModule
        where TDescriptor : class, IModuleDescriptor
    {
        protected readonly ILogService logService;
        protected readonly IUserDialogs userDialogs;
        private readonly ISmapModuleCache smapModuleCache;

        protected AbstractBrickDetailViewModel(IMvxNavigationService navigationService, ILogService logService,
            IUserDialogs userDialogs, ISmapModuleCache smapModuleCache) : base(navigationService)

        {
            this.logService = logService;
            this.userDialogs = userDialogs;
            this.smapModuleCache = smapModuleCache;
        }

        public TBrickModule BrickModule { get; private set; }

        /// <summary>
        /// Null by default, so a failed load closes the page with no alert; a subclass returns text
        /// here to show an alert before closing.
        /// </summary>
        protected virtual string LoadingErrorDialogMessage => null;

        protected TDescriptor ModuleDescriptor { get; private set; }

        /// <summary>
        /// Null is rejected so ModuleDescriptor is always set once Prepare returns; Initialize
        /// relies on it to find the brick descriptor.
        /// </summary>
        public override void Prepare(TDescriptor parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }
            ModuleDescriptor = parameter;
        }

        public override Task Initialize()
        {
            return LoadBrickModuleAsync();
        }

        /// <summary>
        /// Order matters: the module must be assigned before the loaded hooks run.
        /// </summary>
        private async Task LoadBrickModuleAsync()
        {
            try
            {
                var smap = await smapModuleCache.GetSmapModuleAsync();
                var rootDescriptor = GetBrickModuleDescriptor();
                // A null result becomes an ItemNotFoundWarning, handled by the first catch below;
                // rootDescriptor itself may be null, hence the null-conditional in the message.
                BrickModule = smap.GetBrickModule<TBrickModule>(rootDescriptor) ??
                              throw new ItemNotFoundWarning($"The requested module with id {rootDescriptor?.BrickId} was not found");
                // An exception thrown by either hook is caught by the handlers below, so a failing
                // subclass hook also closes the page.
                BrickModuleLoaded();
                await BrickModuleLoadedAsync();
            }
            catch(ItemNotFoundWarning e)
            {
                // Not-found is logged as a warning, while the other failures are logged as errors.
                logService.Warning(e.Message);
                await CloseWithErrorDialog();
            }
            catch (BaseJalrefenException baseSmapException)
            {
                logService.Error(baseSmapException.Message, baseSmapException);
                await CloseWithErrorDialog();
            }
            catch (Exception e)
            {
                // Any other exception closes the page without the alert, even when
                // LoadingErrorDialogMessage is set.
                logService.Error(e.Message, e);
                await NavigationService.Close(this);
            }
        }

        /// <summary>
        /// Tells the user why the page cannot open, where the page names a reason, then closes it.
        /// </summary>
        private async Task CloseWithErrorDialog()
        {
            if (LoadingErrorDialogMessage != null)
            {
                await userDialogs.AlertAsync(LoadingErrorDialogMessage);
            }

            await NavigationService.Close(this);
        }

        protected void RaiseAllPropertiesChangedWithoutWait()
        {
            // Fire-and-forget: callers continue at once, and the method name is passed along as
            // the label for the background run.
            Async.Run(RaiseAllPropertiesChanged(), nameof(RaiseAllPropertiesChangedWithoutWait));
        }

        private BrickModuleDescriptor GetBrickModuleDescriptor()
        {
            IModuleDescriptor current = ModuleDescriptor;
            // Walks up Parent links until it finds a BrickModuleDescriptor. A
            // BrickModuleDescriptor is returned as is, and a descriptor of another type whose
            // Parent is one resolves to that parent. It yields null when the chain has none.
            while (current != null && !(current is BrickModuleDescriptor))
            {
                current = current.Parent;
            }

            return current as BrickModuleDescriptor;
        }

        protected virtual void BrickModuleLoaded()
        {
        }

        protected virtual Task BrickModuleLoadedAsync()
        {
            // Already-completed task, so subclasses that need no async work can leave this alone.
            return Task.FromResult(true);
        }

        public void ReloadState(SavedState savedState)
        {
            // A null state, or a state without a descriptor, keeps the current ModuleDescriptor;
            // BrickModule is not reloaded here.
            if (savedState != null)
            {
                if (savedState.ModuleDescriptor != null)
                {
                    ModuleDescriptor = CustomJsonConverter.ReadFromJson<TDescriptor>(savedState.ModuleDescriptor);
                }
            }
        }

        public SavedState SaveState()
        {
            return new SavedState
            {
                ModuleDescriptor = ModuleDescriptor != null
                    ? CustomJsonConverter.SaveToJson(ModuleDescriptor)
                    : null
            };
        }

        #region Nested types

        public class SavedState
        {
            public string ModuleDescriptor { get; set; } //Should be a json serialized TDescriptor (BrickModuleDescriptor or StackPanelModuleDescriptor)
        }

        #endregion
    }
}
