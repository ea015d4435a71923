/*
 * Presents one page of a smap, identified by a token id, a page id and an optional data record id,
 * by loading the smap view model and module from caches and building brick view models for the
 * page's child modules. Navigation parameters arrive through Prepare or Init, or are restored from
 * the saved bundle, and Initialize then runs LoadSmapAsync, which finishes by raising all property
 * changes and the Loaded event. Most commands act on SmapModule.Data and are enabled by preview,
 * draft or task state. Dialog view models reach the view through two MvxInteraction properties,
 * and a weak subscription to the smap token triggers a full reload when a designer token arrives.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using JetBrains.Annotations;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Runtime.BrickViewModelCollection;
using GardeLor.App.Core.Runtime.NavigationObjects;
using GardeLor.App.Core.Runtime.Services;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using GardeLor.App.Core.Runtime.ViewModel.PreviewMode;
using GardeLor.App.Core.Runtime.ViewModel.RecordTransmissionChooser;
using GardeLor.App.Core.Runtime.ViewModel.RenameRecordDialog;
using GardeLor.App.Core.Runtime.ViewModel.Smap;
using GardeLor.App.Core.Runtime.ViewModel.TaskSubmission;
using GardeLor.App.Core.Services.DataRecords;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel
{
	#pragma warning disable 1591 // Missing XML comment for publicly visible type or member
	
	/// <summary>
	/// Registered with ServiceBehaviour.NewInstance, so the navigation parameters and loaded state
	/// below belong to this one page instance.
	/// </summary>
	[Service(typeof(SmapPresenterViewModel), ServiceBehaviour.NewInstance)]
	public class SmapPresenterViewModel :
		BaseViewModel<SmapPresenterNavigationObject>,
		IBrickContainingViewModel
	{
		#region <--- ctor --->
		
		/// <summary>
		/// Every dependency is required; each null argument throws ArgumentNullException before any
		/// field is assigned.
		/// </summary>
		public SmapPresenterViewModel(
			IMvxNavigationService navigationService,
			IUserDialogs userDialogs,
			ILogService logService,
			IMvxLog mvxLog,
			IRecordEntryService recordEntryService,
			IRecordPdfViewer recordPdfViewer,
			IExistingSmapViewModelCache smapViewModelCache,
			ISmapModuleCache smapModuleCache,
			RecordTransmissionChooserViewModelFactory recordTransmissionChooserFactory,
			IRoamingRecordLock roamingRecordLock,
			IBrickViewModelManagerFactory brickViewModelManagerFactory,
			IPreviewModeViewModelFactory previewModeViewModelFactory
		) : base(navigationService)
		{
			if (navigationService == null) throw new ArgumentNullException(nameof(navigationService));
			if (userDialogs == null) throw new ArgumentNullException(nameof(userDialogs));
			if (logService == null) throw new ArgumentNullException(nameof(logService));
			if (mvxLog == null) throw new ArgumentNullException(nameof(mvxLog));
			if (recordEntryService == null) throw new ArgumentNullException(nameof(recordEntryService));
			if (recordPdfViewer == null) throw new ArgumentNullException(nameof(recordPdfViewer));
			if (smapViewModelCache == null) throw new ArgumentNullException(nameof(smapViewModelCache));
			if (smapModuleCache == null) throw new ArgumentNullException(nameof(smapModuleCache));
			if (recordTransmissionChooserFactory == null)throw new ArgumentNullException(nameof(recordTransmissionChooserFactory));
			if (roamingRecordLock == null) throw new ArgumentNullException(nameof(roamingRecordLock));
			if (brickViewModelManagerFactory == null)throw new ArgumentNullException(nameof(brickViewModelManagerFactory));
			if (previewModeViewModelFactory == null) throw new ArgumentNullException(nameof(previewModeViewModelFactory));
			
			this.userDialogs = userDialogs;
			this.logService = logService;
			this.mvxLog = mvxLog;
			this.recordEntryService = recordEntryService;
			this.recordPdfViewer = recordPdfViewer;
			this.smapViewModelCache = smapViewModelCache;
			this.smapModuleCache = smapModuleCache;
			this.recordTransmissionChooserFactory = recordTransmissionChooserFactory;
			this.roamingRecordLock = roamingRecordLock;
			this.brickViewModelManagerFactory = brickViewModelManagerFactory;
			this.previewModeViewModelFactory = previewModeViewModelFactory;
			
			// Both interactions are created once here, so the view can subscribe to them before
			// any command raises a dialog.
			RecordTransmissionChooserInteraction = new MvxInteraction<RecordTransmissionChooserViewModel>();
			RenameRecordInteraction = new MvxInteraction<RenameRecordViewModel>();
			
			DependOnCollectionAdapter = new DependOnCollectionAdapter(this);
		}

		#endregion

		#region <--- public Properties --->

		/// <summary>
		/// These flags fall back to false while the page or module is not loaded yet, so bindings
		/// never see null.
		/// </summary>
		public bool IsFormPage => SmapPage?.IsFormPage ?? false;
		public bool IsDraft => SmapModule?.Data?.IsDraft ?? false;
		public bool IsTask => SmapModule?.Data?.IsTask ?? false;
		
		/// <summary>
		/// Private and raised through SetProperty, so Bricks and its dependents are refreshed each
		/// time LoadSmapAsync assigns a new manager.
		/// </summary>
		private IBrickViewModelManager BrickViewModelManager
		{
			get => brickViewModelManager;
			set => SetProperty(ref brickViewModelManager, value);
		}
		
		/// <summary>
		/// Returns a new empty read-only collection on every get while no manager exists, so
		/// callers can enumerate and count before loading finishes.
		/// </summary>
		[DependsOn(nameof(BrickViewModelManager))]
		public ReadOnlyObservableCollection<IBrickViewModel> Bricks => BrickViewModelManager?.BrickViewModels
			?? new ReadOnlyObservableCollection<IBrickViewModel>(new ObservableCollection<IBrickViewModel>());

		[DependsOn(nameof(Bricks))]
		public System.Collections.Generic.IEnumerable<SectionBrickViewModel> ActiveSections =>
			Bricks.OfType<SectionBrickViewModel>();

		[DependsOn(nameof(SmapModule))]
		public bool IsSmapLoaded => SmapModule != null;

		/// <summary>
		/// True only when exactly one SectionBrickViewModel is among the bricks; zero or several
		/// sections give false.
		/// </summary>
		[DependsOn(nameof(Bricks))]
		public bool HasOnlyOneActiveSection => Bricks.Count(brick => brick is SectionBrickViewModel) == 1;
		
		/// <summary>
		/// Enabled only for a loaded, non-preview smap whose data is a draft; a null Smap makes
		/// IsPreview == false evaluate to false.
		/// </summary>
		[DependsOn(nameof(Smap))]
		[DependsOn(nameof(SmapModule))]
		public AsyncCommand DeleteDraftCommand =>
			deleteDraftCommand ?? (deleteDraftCommand = new AsyncCommand(
				DeleteDraftAsync,
				() => Smap?.IsPreview == false && (SmapModule?.Data?.IsDraft ?? false)));
		
		[DependsOn(nameof(SmapModule))]
		public AsyncCommand ChangeDeviceCommand =>
			changeDeviceCommand ?? (changeDeviceCommand = new AsyncCommand(
				ChangeDeviceAsync,
				() => SmapModule?.Data?.IsTask ?? false));
		
		[DependsOn(nameof(Smap))]
		public AsyncCommand OpenTaskSubmissionCommand =>
			openTaskSubmissionCommand ?? (openTaskSubmissionCommand = new AsyncCommand(
				OpenTaskSubmissionAsync,
				() => CanTransmitRecord));
		
		[DependsOn(nameof(Smap))]
		public AsyncCommand ShowPreviewReportCommand =>
			showPreviewReportCommand ?? (showPreviewReportCommand = new AsyncCommand(
				ShowPreviewReportAsync,
				CanShowPreviewReport));

		/// <summary>
		/// isVisibleNow tells LoadSmapAsync whether it may close the view when a preview smap has
		/// no matching page.
		/// </summary>
		public override void ViewAppearing()
		{
			base.ViewAppearing();
			isVisibleNow = true;
		}

		public override void ViewDisappeared()
		{
			base.ViewDisappeared();
			isVisibleNow = false;
		}

		/// <summary>
		/// Does nothing until the smap and its data are loaded, and shows a no-permission alert
		/// instead of a report when the token has no user id.
		/// </summary>
		private async System.Threading.Tasks.Task ShowPreviewReportAsync()
		{
			if (Smap == null || SmapModule?.Data == null)
			{
				return;
			}

			if (Smap.Token?.UserId == null)
			{
				await userDialogs.AlertAsync(
					AppResources.Dialog_Report_NoPermission_Text,
					AppResources.Dialog_Report_NoPermission_Title);
				return;
			}
			
			// The local entry is looked up by token and data record; a missing entry throws
			// InvalidOperationException rather than showing an alert.
			ILocalRecordEntry entry = await recordEntryService.GetLocalOnlyEntryAsync(SmapModule.Token.TokenId, SmapModule.Data.DataRecordId);
			if (entry == null)
			{
				throw new InvalidOperationException();
			}

			await recordPdfViewer.UploadAndShowAsync(entry);
		}

		private bool CanShowPreviewReport()
		{
			// Preview smaps cannot show a report; a null Smap also disables the command.
			return Smap != null && !Smap.IsPreview;
		}

		/// <summary>
		/// Shares CanTransmitRecord with OpenTaskSubmissionCommand, so both follow the same preview
		/// check.
		/// </summary>
		[DependsOn(nameof(Smap))]
		public AdvancedAsyncCommand OpenRecordTransmissionChooserCommand =>
			openRecordTransmissionChooserCommand ?? (openRecordTransmissionChooserCommand = new AdvancedAsyncCommand(
				AppResources.SmapPresenterViewModel_OpenRecordTransmissionChooser_Button_Text,
				OpenRecordTransmissionChooserAsync,
				() => CanTransmitRecord));
		
		[DependsOn(nameof(Smap))]
		[DependsOn(nameof(SmapModule))]
		public AdvancedCommand RenameRecordCommand =>
			renameRecordCommand ?? (renameRecordCommand = new AdvancedCommand(
				AppResources.SmapPresenterPage_Command_Rename,
				RenameRecord,
				() => Smap?.IsPreview == false && IsDraft));

		/// <summary>
		/// Created once on first access and not tied to any enable condition.
		/// </summary>
		public MvxCommand<SectionBrickViewModel> ScrollToSectionCommand =>
			scrollToSectionCommand ?? (scrollToSectionCommand = new MvxCommand<SectionBrickViewModel>(ScrollToSection));
		
		public bool IsUploadInProgress
		{
			get => isUploadInProgress;
			set => SetProperty(ref isUploadInProgress, value);
		}
		
		public bool IsLoading
		{
			get => isLoading;
			set => SetProperty(ref isLoading, value);
		}

		public IExistingSmapViewModel Smap
		{
			get => smap;
			private set => SetProperty(ref smap, value);
		}
		
		public IPreviewModeViewModel PreviewModeViewModel
		{
			get => previewModeViewModel;
			private set => SetProperty(ref previewModeViewModel, value);
		}

		public ISmapModule SmapModule
		{
			get => smapModule;
			set => SetProperty(ref smapModule, value);
		}
		
		/// <summary>
		/// Null when no page id was given or no module is loaded. SingleOrDefault throws if several
		/// pages share the same id.
		/// </summary>
		public IPageModule SmapPage =>
			string.IsNullOrWhiteSpace(pageId)
				? null
				: SmapModule?.SmapPages.SingleOrDefault(page => page.PageId == pageId);
		
		/// <summary>
		/// For a form page titled "Garden" with label "Beds" this gives "Garden: Beds"; a non-form
		/// page gives just "Beds". With no page loaded, the null check passes and only "Garden: "
		/// is returned.
		/// </summary>
		public String Title
		{
			get
			{
				var title = this.SmapModule?.Data?.Title;
				if (!title.IsNullOrWhiteSpace() && (SmapPage?.IsFormPage != false))
				{
					return title + ": " + this.SmapPage?.Label;
				}
				return this.SmapPage?.Label;
			}
		}
		#endregion

		#region <--- Events --->

		public event RequestScrollToSectionEventHandler RequestScrollToSection;
		public event Action Loaded;
		#endregion

		#region <--- Methods --->

		/// <summary>
		/// Same checks and state as Prepare, for callers that initialise through Init.
		/// </summary>
		public void Init(SmapPresenterNavigationObject navObject)
		{
			if (navObject == null) throw new ArgumentNullException(nameof(navObject));
			
			Prepare(navObject);
		}
		
		public override void Prepare(SmapPresenterNavigationObject navObject)
		{
			// An empty token id leaves all stored parameters unchanged, which later makes
			// LoadSmapAsync fail with a SmapReadException.
			if (navObject == null) throw new ArgumentNullException(nameof(navObject));
			if (navObject.TokenId == Guid.Empty) return;
			smapTokenId = navObject.TokenId;
			pageId = navObject.PageId;
			// An empty data record id keeps the previous value, null for a new instance, so the
			// module cache is asked without a record.
			if (navObject.DataRecordId != Guid.Empty)
				dataRecordId = navObject.DataRecordId;
		}
		
		public override Task Initialize()
		{
			return LoadSmapAsync();
		}
		
		protected override void SaveStateToBundle(IMvxBundle bundle)
		{
			base.SaveStateToBundle(bundle);

			// A null Guid? is stored as an empty string; ReloadFromBundle then fails to parse it
			// and leaves the field unchanged.
			bundle.Data["smapTokenId"] = smapTokenId.ToString();
			bundle.Data["pageId"] = pageId;
			bundle.Data["dataRecordId"] = dataRecordId.ToString();
		}
		
		protected override void ReloadFromBundle(IMvxBundle state)
		{
			base.ReloadFromBundle(state);

			if (Guid.TryParse(state.Data["smapTokenId"], out var tokenId)) smapTokenId = tokenId;
			pageId = state.Data["pageId"];
			if (Guid.TryParse(state.Data["dataRecordId"], out var dataRecordId))
				this.dataRecordId = dataRecordId;
		}
		
		/// <summary>
		/// Order matters: Smap must be loaded before the preview view model and token subscription,
		/// and SmapModule before SmapPage can be resolved from pageId.
		/// </summary>
		private async Task LoadSmapAsync()
		{
			try
			{
				// Reached with a null token id when Prepare returned early on Guid.Empty or
				// nothing was restored from the bundle.
				if (smapTokenId == null || string.IsNullOrWhiteSpace(pageId))
				{
					throw new SmapReadException($"Loading page failed with navigation-parameters TokenId: {smapTokenId} and PageId: {pageId}");
				}
				
				IsLoading = true;
				var tokenId = smapTokenId.Value;

				Smap = await smapViewModelCache.GetAsync(tokenId);
				PreviewModeViewModel = previewModeViewModelFactory.CreateForSmapPages(Smap.Preview);

				// The old subscription is disposed first, so reloads started by SmapUpdatedHandler
				// do not pile up handlers on the same smap.
				smapTokenChangedSubscription?.Dispose();
				smapTokenChangedSubscription = this.Smap.WeakSubscribe(() => Smap.Token, SmapUpdatedHandler);
				
				SmapModule = await smapModuleCache.GetOrCreateAsync(tokenId, dataRecordId);

				if (SmapPage == null)
				{
					// A preview smap without the requested page closes quietly, but only while the
					// view is shown; otherwise it just stops loading.
					if (Smap != null && Smap.IsPreview)
					{
						IsLoading = false;
						if (isVisibleNow)
							CloseView();
						return;
					}
					else
						throw new SmapReadException("Loading page failed, SmapPage is null");
				}

				// Form pages need a data record; non-form pages may load without one.
				if (SmapPage.IsFormPage && SmapModule.Data == null)
				{
					throw new SmapReadException("Loading page failed, formpage without dataRecord is not allowed!");
				}
			}
			catch (SmapReadException ex)
			{
				logService.Error(ex);
				await userDialogs.AlertAsync(Messages.SmapPageLoadFailed);
				IsLoading = false;
				await NavigationService.Close(this);
				return;
			}
			
			// Built outside the try block, so it runs only after a page was found and all checks
			// passed.
			BrickViewModelManager = brickViewModelManagerFactory.Create(SmapPage.ChildModules);
			
			IsLoading = false;
			// Raising every property refreshes computed values such as Title, IsDraft and the
			// command states, which have no setters of their own.
			await this.RaiseAllPropertiesChanged();
			Loaded?.Invoke();
		}

		private void SmapUpdatedHandler(object s, System.ComponentModel.PropertyChangedEventArgs args)
		{
			// Token changes are ignored unless the new token is a designer token.
			if (null == Smap?.Token || !Smap.Token.IsDesignerToken)
			{
				return;
			}
			
			// As soon as the Token has updated in our Smap view model, we need to forget about the cached module and reload everything
			this.smapModuleCache.Forget();
			// LoadSmapAsync is started through Async.Run because this handler is synchronous.
			Async.Run(LoadSmapAsync());
		}
		
		/// <summary>
		/// Silently returns when no smap or data is loaded; the alerts below cover only failures of
		/// the lookup or device change.
		/// </summary>
		private async Task ChangeDeviceAsync()
		{
			if (Smap == null)
			{
				return;
			}

			ISmapDataController smapDataController = SmapModule?.Data;
			if (smapDataController == null)
			{
				return;
			}

			AlertConfig unspecifiedErrorAlertConfig = new AlertConfig
			{
				Title = AppResources.SmapPresenterViewModel_ChangeDevice_UnspecificError_Title,
				Message = AppResources.SmapPresenterViewModel_ChangeDevice_UnspecificError_Message,
				OkText = AppResources.SmapPresenterViewModel_ChangeDevice_UnspecificError_Button_OK
			};

			try
			{
				// A missing local entry throws InvalidOperationException. That is not a
				// BaseJalrefenException, so neither catch below handles it.
				ILocalRecordEntry recordEntry = await recordEntryService.GetLocalOnlyEntryAsync(SmapModule.Token.TokenId, smapDataController.DataRecordId);
				if (recordEntry == null)
				{
					throw new InvalidOperationException();
				}

				// A successful change closes the page; a false result only alerts when the entry
				// reports an error, otherwise nothing is shown.
				if (await roamingRecordLock.ChangeDeviceAsync(recordEntry))
				{
					CloseView();
				}
				else if (recordEntry.HasError)
				{
					await userDialogs.AlertAsync(unspecifiedErrorAlertConfig);
				}
			}
			catch (SmapConnectionException)
			{
				AlertConfig connectionLostAlertConfig = new AlertConfig
				{
					Title = AppResources.SmapPresenterViewModel_ChangeDevice_ConnectionError_Title,
					Message = AppResources.SmapPresenterViewModel_ChangeDevice_ConnectionError_Message,
					OkText = AppResources.SmapPresenterViewModel_ChangeDevice_ConnectionError_Button_OK
				};

				await userDialogs.AlertAsync(connectionLostAlertConfig);
			}
			catch (BaseJalrefenException e)
			{
				logService.Error(e);
				await userDialogs.AlertAsync(unspecifiedErrorAlertConfig);
			}
		}
		
		/// <summary>
		/// Requires both a token and data; either missing makes the command a no-op.
		/// </summary>
		private async Task OpenTaskSubmissionAsync()
		{
			var smapToken = Smap?.Token;
			if (smapToken == null)
				return;
			
			var smapDataController = SmapModule?.Data;
			if (smapDataController == null)
				return;
			
			// The record is saved before navigating, so the submission screen works with the
			// current data; ConfigureAwait(true) keeps the following navigation on the captured
			// context.
			await smapDataController.SaveAsync().ConfigureAwait(true);
			
			var navigationObject = new TaskSubmissionViewModel.NavigationObject(smapToken.TokenId, smapDataController.DataRecordId);
			await NavigationService.Navigate<TaskSubmissionViewModel, TaskSubmissionViewModel.NavigationObject>(navigationObject)
				.ConfigureAwait(false);
		}
		
		/// <summary>
		/// False for preview smaps and also while Smap is null.
		/// </summary>
		private bool CanTransmitRecord => Smap?.IsPreview == false;
		
		/// <summary>
		/// The index is the section's position among all bricks, not among sections only, and is
		/// passed unchanged to RequestScrollToSection subscribers.
		/// </summary>
		private void ScrollToSection(SectionBrickViewModel sectionBrickViewModel)
		{
			int sectionIndex = Bricks.IndexOf(sectionBrickViewModel);
			if (sectionIndex == -1)
			{
				mvxLog.Warn("Section not Found. this should not happen.");
				return;
			}
			
			RequestScrollToSection?.Invoke(this, new RequestScrollToSectionEventArgs{SectionIndex = sectionIndex});
		}

		private async Task DeleteDraftAsync()
		{
			// dataRecordId is set only from a non-empty navigation value or a parsed bundle entry,
			// so pages opened without a record cannot be deleted here.
			if (!dataRecordId.HasValue || SmapModule?.Data == null)
				return;

			// Cancelling the confirmation leaves the draft and the page untouched.
			if (!await userDialogs.ConfirmAsync(Messages.ConfirmDraftDelete))
				return;
			await SmapModule.Data.DeleteAsync();
			CloseView();
		}
		#endregion

		#region <--- defered Commands --->

		public DependOnCollectionAdapter DependOnCollectionAdapter { get; }
		
		/// <summary>
		/// IsUploadInProgress guards against a second run while one is still saving; the finally
		/// block clears it even if saving or creating the chooser throws.
		/// </summary>
		private async Task OpenRecordTransmissionChooserAsync()
		{
			if (IsUploadInProgress || SmapModule?.Data == null || Smap == null)
				return;

			IsUploadInProgress = true;

			try
			{
				// Every brick is marked with UnsetVirgin before saving.
				foreach (var brickViewModel in Bricks.OfType<AbstractBrickViewModel>())
				{
					brickViewModel.UnsetVirgin();
				}
				
				await SmapModule.Data.SaveAsync();
				var recordTransmissionChooser = await recordTransmissionChooserFactory.CreateAsync(SmapModule, SmapModule.Data);
				// The created chooser is handed to the view through the interaction instead of
				// being navigated to.
				RecordTransmissionChooserInteraction.Raise(recordTransmissionChooser);
			}
			finally 
			{
				IsUploadInProgress = false;
			}
		}
		
		public MvxInteraction<RecordTransmissionChooserViewModel> RecordTransmissionChooserInteraction { get; }
		
		private void RenameRecord()
		{
			if (SmapModule?.Data == null)
				return;
			
			// SaveChangedTitleAsync is passed as the callback, so the rename dialog writes its
			// result back through this view model.
			RenameRecordViewModel renameRecordViewModel = new RenameRecordViewModel(SmapModule?.Data.Title,
				SaveChangedTitleAsync);
			RenameRecordInteraction.Raise(renameRecordViewModel);
		}

		private async Task SaveChangedTitleAsync(string title)
		{
			if (SmapModule?.Data == null)
				return;
			
			// Title is raised only after the change completes, so the header shows the stored
			// title.
			await SmapModule.Data.ChangeTitleAsync(title).ConfigureAwait(true);
			await RaisePropertyChanged(() => Title).ConfigureAwait(false);
		}
		
		public MvxInteraction<RenameRecordViewModel> RenameRecordInteraction { get; }
		#endregion

		#region <--- Eventargs and Delegates --->

		[PublicAPI]
		public class RequestScrollToSectionEventArgs : EventArgs
		{
			/// <summary>
			/// Index into Bricks as computed by ScrollToSection.
			/// </summary>
			public int SectionIndex { get; set; }
		}

		public delegate void RequestScrollToSectionEventHandler(object sender, RequestScrollToSectionEventArgs e);

		#endregion

		#region <--- Fields --->

		private readonly IUserDialogs userDialogs;

		private readonly ILogService logService;
		private readonly IMvxLog mvxLog;

		private readonly IRecordEntryService recordEntryService;
		private readonly IRecordPdfViewer recordPdfViewer;

		private AdvancedAsyncCommand openRecordTransmissionChooserCommand;

		private AdvancedCommand renameRecordCommand;

		private AsyncCommand showPreviewReportCommand;

		private bool isUploadInProgress;
		
		private bool isLoading;

		private MvxCommand<SectionBrickViewModel> scrollToSectionCommand;

		private ISmapModule smapModule;
		private Guid? smapTokenId;
		private string pageId; //must by string, referenced in smap.xsd
		private Guid? dataRecordId;
		
		private AsyncCommand deleteDraftCommand;
		private AsyncCommand changeDeviceCommand;
		private AsyncCommand openTaskSubmissionCommand;
		
		private IBrickViewModelManager brickViewModelManager;
		/// <summary>
		/// Set by ViewAppearing and cleared by ViewDisappeared; read only by LoadSmapAsync.
		/// </summary>
		private bool isVisibleNow;
		
		private readonly IExistingSmapViewModelCache smapViewModelCache;
		private IExistingSmapViewModel smap;
		private readonly ISmapModuleCache smapModuleCache;
		private readonly RecordTransmissionChooserViewModelFactory
			recordTransmissionChooserFactory;
		/// <summary>
		/// Kept so LoadSmapAsync can dispose the previous token subscription before subscribing
		/// again.
		/// </summary>
		private MvxNamedNotifyPropertyChangedEventSubscription<Model.SmapToken.TokenDescriptor> smapTokenChangedSubscription;
		
		private readonly IRoamingRecordLock roamingRecordLock;
		
		private readonly IBrickViewModelManagerFactory brickViewModelManagerFactory;
		private readonly IPreviewModeViewModelFactory previewModeViewModelFactory;
		private IPreviewModeViewModel previewModeViewModel;
		#endregion
	}
}
