/*
 * Backs the About screen. Most properties return AppResources text directly, a few join several of
 * them with newlines or spaces, and the version comes from this assembly's metadata. Initialize
 * loads the runtime id asynchronously and publishes it through RuntimeId. The backup command runs
 * BackupService.CreateBackup on a worker thread behind a loading dialog, and a BackupException is
 * logged and shown as an alert instead of propagating.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Services;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel
{
    [Service(typeof(AboutViewModel))]
    public class AboutViewModel : BaseViewModel
	{
        private readonly IRuntimeInitializer runtimeInitializer;
        private readonly BackupService backupService;
        private readonly IUserDialogs userDialogs;
        private readonly Assembly assembly;
        private string runtimeId;
        /// <summary>
        /// Counts calls to CreateBackupAsync; it is set to 0 in Initialize and after each attempt
        /// that passes the limit check.
        /// </summary>
        private int backupRequestCounter;
        
        private MvxAsyncCommand createBackupCommand;
        private readonly ILogService logService;
        

        /// <summary>
        /// Every dependency is null-checked before any field is set. The website and privacy URIs
        /// are parsed once here, so a malformed resource value throws UriFormatException at
        /// construction.
        /// </summary>
        public AboutViewModel(IRuntimeInitializer runtimeInitializer, BackupService backupService, IUserDialogs userDialogs, IMvxNavigationService navigationService, ILogService logService)
        :base(navigationService)
        {
            if (runtimeInitializer == null)
            {
                throw new ArgumentNullException(nameof(runtimeInitializer));
            }

            if (backupService == null)
            {
                throw new ArgumentNullException(nameof(backupService));
            }

            if (userDialogs == null)
            {
                throw new ArgumentNullException(nameof(userDialogs));
            }

            if (navigationService == null)
            {
                throw new ArgumentNullException(nameof(navigationService));
            }

            if (logService == null)
            {
                throw new ArgumentNullException(nameof(logService));
            }

            this.assembly = typeof(AboutViewModel).GetTypeInfo().Assembly;

            this.WebsiteUri = new Uri(AppResources.AboutPage_Website_Uri);
            this.PrivacyUri = new Uri(AppResources.AboutPage_Privacy_URL);
            
            this.runtimeInitializer = runtimeInitializer;
            this.backupService = backupService;
            this.userDialogs = userDialogs;
            this.logService = logService;
        }

        public override async Task Initialize()
		{
            await base.Initialize();

            // Awaited before the counter reset, so a failure loading the runtime id propagates out
            // of Initialize and the reset is skipped.
            await this.StartAsync();

            this.backupRequestCounter = 0;
        }

        [Localizable(false)]
        private async Task StartAsync()
        {
            // ConfigureAwait(true) resumes on the captured context, so RuntimeId is set there; the
            // id is formatted with the "D" format string.
            var runtimeId = await this.runtimeInitializer.GetOrCreateRuntimeIdAsync().ConfigureAwait(true);
            this.RuntimeId = runtimeId.ToString("D");
        }

        public string RuntimeInfo => AppResources.AboutPage_RuntimeInfo;

        public string RuntimeVersionLabel => AppResources.AboutPage_RuntimeInfo_Version;
        
        /// <summary>
        /// Read from the assembly name on every access, so it reports the version of the assembly
        /// that contains this view model.
        /// </summary>
        public string RuntimeVersion => this.assembly.GetName().Version.ToString();

        public string RuntimeIdLabel => AppResources.AboutPage_RuntimeInfo_Id;

        public string RuntimeId
        {
            get => this.runtimeId;
            set => this.SetProperty(ref this.runtimeId, value, nameof(this.RuntimeId));
        }

        public string Title => AppResources.AboutPage_Title;

        public string Company => AppResources.AboutPage_Company;

        public string CompanyInfoHRB => AppResources.AboutPage_CompanyInfo_HRB;

        public string CompanyInfoBoard => AppResources.AboutPage_CompanyInfo_Board;

        [Localizable(false)]
        public string CompanyInfo => this.CompanyInfoHRB + "\n" + this.CompanyInfoBoard;

        public string Publisher => AppResources.AboutPage_Publisher;

        public string PostalCode => AppResources.AboutPage_PostalCode;

        public string City => AppResources.AboutPage_City;

        public string Street => AppResources.AboutPage_Street;

        [Localizable(false)]
        public string PostalCodeAndCity => this.PostalCode + " " + this.City;

        [Localizable(false)]
        public string Address => this.Company + "\n" + this.Street + "\n" + this.PostalCodeAndCity;

        public string WebsiteText => AppResources.AboutPage_Website_Text;

        public Uri WebsiteUri { get; }

        public string PrivacyText => AppResources.AboutPage_Privacy_Label;

        public Uri PrivacyUri { get; }

        public string TermsOfUseText => AppResources.AboutPage_TermsOfUse_Label;

        /// <summary>
        /// Unlike WebsiteUri and PrivacyUri, this URI is parsed anew on every read.
        /// </summary>
        public Uri TermsOfUseUri => new Uri(AppResources.AboutPage_TermsOfUse_URL);

        public MvxAsyncCommand CreateBackupCommand
        {
            // Created on first access and reused afterwards, so bindings always see the same
            // command instance.
            get { return this.createBackupCommand ?? (this.createBackupCommand = new MvxAsyncCommand(this.CreateBackupAsync)); }
        }

        [Localizable(false)]
        private async Task CreateBackupAsync()
        {
            // The finally block resets the count to 0 after each attempt that passes the check, so
            // the check fires only when a fourth call starts while three earlier ones are still
            // running.
            this.backupRequestCounter++;
            // if exception occurs, for e.g. missing file permissions, the CreateBackupAsync gets invoked and an endless "backup loop" starts
            // therefore we limit the CreateBackupAsync ressource calls to 4 times.
            if (this.backupRequestCounter == 4)
            {
                return;
            }

            try
            {
                using (this.userDialogs.Loading("Creating Backup"))
                {
                    // The backup runs on a thread-pool thread while the loading dialog is open;
                    // the using block disposes the dialog, closing it whether the backup succeeds
                    // or throws.
                    await Task.Run(this.backupService.CreateBackup).ConfigureAwait(true);
                }
            }
            catch (BackupException ex)
            {
                // Only BackupException is handled here: it is logged, then shown with the error's
                // title and message and the default "OK" button. Any other exception propagates to
                // the command.
                this.logService.Error(ex);

                await this.userDialogs.AlertAsync(ex.ToAlertConfig()).ConfigureAwait(true);
            }
            finally
            {
                this.backupRequestCounter = 0;
            }
        }
    }
}
