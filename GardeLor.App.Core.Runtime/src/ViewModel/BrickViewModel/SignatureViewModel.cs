/*
 * Backs the signature capture page for a signature module. The view hands the drawn signature to
 * SaveSignatureAsync as a stream, and the module stores it. When the module loads, it subscribes
 * to module changes to refresh every bound property. Going back either calls an attached
 * GoBackAction handler or closes the view, and ConfirmAndClose closes only after the user agrees
 * to discard changes. Reset clears the module without asking.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FluentResults;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(SignatureViewModel), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class SignatureViewModel: AbstractBrickDetailViewModel<SignatureBrickModule>, IHasGoBackAction
    {
        #region Private Fields

        private AsyncCommand resetCommand;

        #endregion

        #region Constructor

        public SignatureViewModel(IMvxNavigationService navigationService,
            ILogService                                 logService,
            IUserDialogs                                userDialogs,
            ISmapModuleCache                            smapModuleCache)
            : base(navigationService, logService, userDialogs, smapModuleCache)
        {
            if (navigationService is null)
            {
                throw new ArgumentNullException(nameof(navigationService));
            }

            if (logService is null)
            {
                throw new ArgumentNullException(nameof(logService));
            }

            if (userDialogs is null)
            {
                throw new ArgumentNullException(nameof(userDialogs));
            }

            if (smapModuleCache is null)
            {
                throw new ArgumentNullException(nameof(smapModuleCache));
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Null while no module is loaded.
        /// </summary>
        public string FilePath => BrickModule?.FilePath;

        #endregion

        /// <summary>
        /// If a handler is attached, it replaces the default close behaviour in
        /// ExecuteGoBackAction.
        /// </summary>
        public event Action GoBackAction;


        #region Commands

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public AsyncCommand ResetCommand => resetCommand ??= new AsyncCommand(ResetAsync);

        /// <summary>
        /// Interface implementation
        /// </summary>
        public void ExecuteGoBackAction()
        {
            if (GoBackAction is null)
            {
                CloseView();

                return;
            }

            GoBackAction();
        }

        public void ConfirmAndClose()
        {
            var config = Messages.ConfirmPhotoAnnotateDiscardChanges;

            // Only an affirmative answer closes the view; declining keeps the page open.
            config.OnAction = b =>
            {
                if (b)
                {
                    CloseView();
                }
            };

            userDialogs.Confirm(config);
        }

        #endregion

        #region Methods

        public async Task SaveSignatureAsync(Stream result)
        {
            // A null stream throws before the module is checked.
            if (result is null)
            {
                throw new ArgumentNullException(nameof(result));
            }

            if (BrickModule != null && result != null)
            {
                // ConfigureAwait(false) lets the continuation run off the captured context.
                await BrickModule.SaveResult(result).ConfigureAwait(false);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The module is reset without confirmation; a null module makes this do nothing.
        /// </summary>
        private async Task ResetAsync()
        {
            if (BrickModule != null)
            {
                await BrickModule.ResetBrickAsync().ConfigureAwait(false);
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Only subscribes to module changes; the base implementation is not invoked here.
        /// </summary>
        protected override void BrickModuleLoaded()
        {
            if (BrickModule != null)
            {
                BrickModule.BrickModuleChanged += RaiseAllPropertiesChangedWithoutWait;
            }
        }

        #endregion
    }
}
