/*
 * Drives the sketch drawing view for a sketch brick module. It exposes the module's file path,
 * file type and background image, saves a drawn image stream into the module, and resets the brick
 * through a lazily created command. While loaded, it subscribes to the module's change event so
 * that every change re-raises all bound properties. ViewDisappeared removes that subscription, so
 * loads and disappearances must pair up. Back navigation goes to a handler a view can attach
 * through GoBackAction, falling back to closing the view.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(SketchViewModel))]
    public class SketchViewModel : AbstractBrickDetailViewModel<SketchBrickModule>, IHasGoBackAction
    {
        /// <summary>
        /// Created on the first read of ResetCommand and reused afterwards, so bindings always see
        /// the same instance.
        /// </summary>
        private AsyncCommand resetCommand;
        
        public SketchViewModel(
            IMvxNavigationService navigationService,
            ILogService logService,
            IUserDialogs userDialogs,
            ISmapModuleCache smapModuleCache
        ) : base(
            navigationService,
            logService,
            userDialogs,
            smapModuleCache
        )
        {
            if (navigationService == null)
            {
                throw new ArgumentNullException("navigationService");
            }

            if (logService == null)
            {
                throw new ArgumentNullException("logService");
            }

            if (userDialogs == null)
            {
                throw new ArgumentNullException("userDialogs");
            }

            if (smapModuleCache == null)
            {
                throw new ArgumentNullException("smapModuleCache");
            }
        }
        
        /// <summary>
        /// Null while no module is loaded; the two file properties below follow the same rule.
        /// </summary>
        public string FilePath => BrickModule?.FilePath;

        public string FileType => BrickModule?.FileType;
        
        public string BackgroundImageFilePath => BrickModule?.BackgroundImageFilePath;

        public AsyncCommand ResetCommand => this.resetCommand ?? (this.resetCommand = new AsyncCommand(this.ResetAsync));
        
        /// <summary>
        /// Optional handler for back navigation. When nothing has subscribed, ExecuteGoBackAction
        /// closes the view instead.
        /// </summary>
        public event Action GoBackAction;

        public void ExecuteGoBackAction()
        {
            if (GoBackAction == null)
            {
                CloseView();
                return;
            }

            GoBackAction();
        }

        /// <summary>
        /// Runs the base handling first, then drops the change subscription made in
        /// BrickModuleLoaded, so a hidden view stops refreshing on module changes.
        /// </summary>
        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            
            UnbindEvents();
        }

        /// <summary>
        /// A null stream throws ArgumentNullException. With no module loaded, a non-null stream is
        /// ignored and the task completes without saving.
        /// </summary>
        public async Task SaveSketchAsync(Stream imageStream)
        {
            if (imageStream == null)
            {
                throw new ArgumentNullException("imageStream");
            }

            if (BrickModule != null && imageStream != null)
            {
                await BrickModule.SaveResultAsync(imageStream);
            }
        }

        /// <summary>
        /// Removes the same method group that BrickModuleLoaded added, which is what lets the
        /// removal match the earlier subscription.
        /// </summary>
        public void UnbindEvents()
        {
            if (BrickModule != null)
            {
                BrickModule.BrickModuleChanged -= RaiseAllPropertiesChangedWithoutWait;
            }
        }

        /// <summary>
        /// Each call adds one more subscription. Each load therefore needs a matching UnbindEvents,
        /// or every module change would raise all properties once per extra subscription.
        /// </summary>
        protected override void BrickModuleLoaded()
        {
            if (BrickModule != null)
            {
                BrickModule.BrickModuleChanged += RaiseAllPropertiesChangedWithoutWait;
            }
        }

        /// <summary>
        /// Resets without asking the user; with no module loaded it completes with no effect.
        /// </summary>
        private async Task ResetAsync()
        {
            if (BrickModule != null)
            {
                await BrickModule.ResetBrickAsync();
            }
        }

        /// <summary>
        /// Takes the confirm configuration from Messages and attaches a callback. The view closes
        /// later, inside that callback, and only when the user answers yes.
        /// </summary>
        public void ConfirmAndClose()
        {
            var config = Messages.ConfirmSketchDiscardChanges;
            config.OnAction = (b) => { if (b) CloseView(); };
            userDialogs.Confirm(config);
        }
    }
}
