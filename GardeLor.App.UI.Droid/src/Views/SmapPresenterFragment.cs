/*
 * Shows the smap view model's bricks in a recycler list under a floating section header, and turns
 * view-model interactions and menu items into dialogs and commands. OnCreateView finds the overlay
 * views, wires the overlay click and scroll listener, and binds the transmission chooser
 * interaction; OnViewModelSet hooks the scroll, rename and property-change events. While
 * scrolling, the nested listener walks the adapter for the section above and the divider below the
 * first visible item, marks that section current, sets the header text and fades the overlay. The
 * options menu follows form, task, draft and preview state.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using GardeLor.App.Core.Runtime.ViewModel.RecordTransmissionChooser;
using GardeLor.App.Core.Runtime.ViewModel.RenameRecordDialog;
using GardeLor.App.Core.Runtime.ViewModel.Smap;
using GardeLor.App.UI.Droid.Helper;
using GardeLor.App.Core.Services.SmapContext;
using AndroidX.Fragment.App;
using MvvmCross.WeakSubscription;

namespace GardeLor.App.UI.Droid.Views
{
	[MvxFragmentPresentation(typeof(SmapHostViewModel), Resource.Id.NavigationFrame, true, int.MinValue, int.MinValue, int.MinValue, int.MinValue, int.MinValue, null, false, "smapPresenterFragment", "", PopBackStackImmediateFlag.Inclusive, false)]
	[Register("gardelor.app.ui.droid.views.SmapPresenterFragment")]
	public class SmapPresenterFragment : AbstractBrickListPresenterFragment<SmapPresenterViewModel>
	{
		/// <summary>
		/// The weak subscription tokens are kept in fields so they stay referenced for as long as
		/// the fragment lives.
		/// </summary>
		private IDisposable smapContextChangedSubscription;
		private MvxNamedNotifyPropertyChangedEventSubscription<IExistingSmapViewModel> smapWeakSubscribe;
		private IMvxInteraction<RecordTransmissionChooserViewModel> recordTransmissionChooserInteraction;
		private MvxNamedNotifyPropertyChangedEventSubscription<bool> bricksWeakSubscribe;

		/// <summary>
		/// Set through the one-way binding made in OnCreateView; the setter moves the Requested
		/// handler from the old interaction to the new one so only one handler is attached at a
		/// time.
		/// </summary>
		public IMvxInteraction<RecordTransmissionChooserViewModel>? RecordTransmissionChooserInteraction
		{
			get => recordTransmissionChooserInteraction;
			set
			{
				if (recordTransmissionChooserInteraction != null)
					recordTransmissionChooserInteraction.Requested -= RecordTransmissionChooserInteractionOnRequested;
				recordTransmissionChooserInteraction = value;
				if (recordTransmissionChooserInteraction != null)
					recordTransmissionChooserInteraction.Requested += RecordTransmissionChooserInteractionOnRequested;
			}
		}

		private View overlayClickView;
		private View overlayView;
		private SmapPresenterFragment.SmapListScrollListener smapListScrollListener;
		private SectionHeadingsDialogFragment sectionDialog;
		protected override int FragmentId => Resource.Layout.View_SmapPresenter;

		/// <summary>
		/// Does nothing when the fragment is detached, since the dialog needs the activity's
		/// fragment manager.
		/// </summary>
		private void RecordTransmissionChooserInteractionOnRequested(object sender, MvxValueEventArgs<RecordTransmissionChooserViewModel> e)
		{
			if (Activity == null) return;
			var dialog = new RecordTransmissionChooserDialogFragment { DataContext = e.Value };
			dialog.Show(Activity.SupportFragmentManager, "transmissionChooserDialog");
		}

		/// <summary>
		/// Order matters: the overlay views must be found before BindSectionOverlayEvents and
		/// before the scroll listener is built, because both hold on to them.
		/// </summary>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = base.OnCreateView(inflater, container, savedInstanceState);
			// Recycle events from the list are forwarded to the adapter's ViewRecycled, and only
			// when the adapter is the presenter adapter.
			if (smapsList?.Adapter is JalrefenPresenterAdapter smapPresenterAdapter) {
				smapsList.WeakSubscribe<MvxRecyclerView, RecyclerView.RecyclerEventArgs>("RecyclerEvent", smapPresenterAdapter.ViewRecycled);
			}

			overlayView = view.FindViewById(Resource.Id.sectionOverlay);
			overlayClickView = view.FindViewById(Resource.Id.sectionOverlayClickView);

			BindSectionOverlayEvents();

			// The scroll listener keeps the view model for its whole life, so a missing view model
			// is treated as an error here rather than skipped.
			if (ViewModel == null) throw new InvalidOperationException("ViewModel not set");
			smapListScrollListener = new SmapPresenterFragment.SmapListScrollListener(overlayView, ViewModel, overlayClickView);
			smapsList?.AddOnScrollListener(smapListScrollListener);

			CompatActivity?.SupportActionBar.SetDisplayShowTitleEnabled(false);
			HasOptionsMenu = true;
			
			var bindings = this.CreateBindingSet<SmapPresenterFragment, SmapPresenterViewModel>();
			bindings.Bind(this).For(v => v.RecordTransmissionChooserInteraction).To(vm => vm.RecordTransmissionChooserInteraction).OneWay();
			bindings.Apply();
			return view;
		}
		
		public override void OnPause()
		{
			base.OnPause();
			// The section dialog is dismissed allowing state loss because the fragment may already
			// be saving its state when paused.
			sectionDialog?.DismissAllowingStateLoss();
		}
		
		public override void OnResume()
		{
			base.OnResume();
			var looper = Looper.MainLooper;
			if (looper != null)
			{
				// The header text is set after a short delay so the list has had a chance to lay
				// out its items.
				new Handler(looper).PostDelayed(SetHeaderOverlayText, 50); // delay
			}
		}
		
		/// <summary>
		/// Shows the header of the section that holds the first visible item. While no item is
		/// visible yet (position is NoPosition), it reposts itself every 50 ms until one is.
		/// </summary>
		private void SetHeaderOverlayText()
		{
			if (!(smapsList?.GetLayoutManager() is LinearLayoutManager llm)) return;
			if (overlayView == null) return;
			if (smapListScrollListener == null) return;

			var firstVisibleSmap = llm.FindFirstVisibleItemPosition();
			if (firstVisibleSmap == RecyclerView.NoPosition)
			{
				var looper = Looper.MainLooper;
				if (looper != null)
				{
					new Handler(looper).PostDelayed(SetHeaderOverlayText, 50); // delay
				}
				return;
			}
			// Walks back from the first visible item to the nearest section brick; this throws if
			// no section brick lies at or before it.
			var sectionViewModel = SmapPresenterFragment.SmapListScrollListener.GetSectionBrickViewModelForBrickPosition((MvxRecyclerAdapter)smapsList.GetAdapter(), firstVisibleSmap).brick;

			var headerText = overlayView.FindViewById<TextView>(Resource.Id.header_text);
			if (headerText != null && headerText.Text != sectionViewModel.Header)
			{
				headerText.Text = sectionViewModel.Header;
			}
		}

		/// <summary>
		/// Does nothing when only one section is active. When the sender is a section brick, it
		/// becomes the only section marked current before the dialog opens. The dialog is kept in
		/// sectionDialog so OnPause can dismiss it, and DestroyCalled clears that field again.
		/// </summary>
		public void OpenSectionDialog(object sender, EventArgs e)
		{
			if (ViewModel == null || ViewModel.HasOnlyOneActiveSection) return;

			if (sender is SectionBrickViewModel sectionViewModel)
			{
				foreach (var section in ViewModel.ActiveSections)
				{
					section.IsCurrentSection = false;
				}
				sectionViewModel.IsCurrentSection = true;
			}
			var dialogFragment = new SectionHeadingsDialogFragment { DataContext = ViewModel };
			dialogFragment.DestroyCalled += SectionDialogClosed;
			// The tag is the literal "sectionDialog".
			dialogFragment.Show(Activity.SupportFragmentManager, nameof(sectionDialog));
			this.sectionDialog = dialogFragment;
		}

		private void SectionDialogClosed(object sender, EventArgs e)
		{
			this.sectionDialog = null;
		}

		/// <summary>
		/// Each handler is removed before it is added, so calling this again for the same view
		/// model does not attach it twice.
		/// </summary>
		public override void OnViewModelSet()
		{
			base.OnViewModelSet();
			if (ViewModel == null) return;
			ViewModel.RequestScrollToSection -= ViewModelOnRequestScrollToSection;
			ViewModel.RequestScrollToSection += ViewModelOnRequestScrollToSection;
			
			ViewModel.RenameRecordInteraction.Requested -= OpenRenameRecordDialogInteractionOnRequested;
			ViewModel.RenameRecordInteraction.Requested += OpenRenameRecordDialogInteractionOnRequested;
			
			// A change of smap module clears focus and redraws the list; a new smap scrolls back
			// to the top; a change in the one-section flag rebinds the overlay click.
			smapContextChangedSubscription = ViewModel.WeakSubscribe(() => ViewModel.SmapModule, SmapContextChanged);

			smapWeakSubscribe = ViewModel.WeakSubscribe(() => ViewModel.Smap, SmapChangedHandler);
			
			bricksWeakSubscribe = ViewModel.WeakSubscribe(() => ViewModel.HasOnlyOneActiveSection, OnlyOneSectionChangedHandler);
		}

		private void SmapChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			smapsList?.ScrollToPosition(0);
		}
		
		private void OnlyOneSectionChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			BindSectionOverlayEvents();
		}

		/// <summary>
		/// Can run before the view exists (the flag change may arrive early) and is then skipped.
		/// It first resets the overlay to a plain, non-clickable bar and removes the click handler,
		/// then re-enables the click and the arrow background only when more than one section is
		/// active. Repeated calls therefore never stack handlers.
		/// </summary>
		private void BindSectionOverlayEvents()
		{
			if (overlayClickView == null) return;
			if (ViewModel == null) throw new InvalidOperationException("ViewModel is null");

			overlayClickView.Click -= OpenSectionDialog;
			overlayClickView.Clickable = false;
			overlayClickView.Background = ContextCompat.GetDrawable(Context, Resource.Drawable.section_bar);
			
			if (ViewModel.HasOnlyOneActiveSection) return;
			
			overlayClickView.Click += OpenSectionDialog;
			overlayClickView.Clickable = true; 
			overlayClickView.Background = ContextCompat.GetDrawable(Context, Resource.Drawable.section_bar_with_arrow);
		}

		/// <summary>
		/// Returns the brick whose id equals brickIdThatChangedContext, or null if none does;
		/// SingleOrDefault throws if more than one brick has that id.
		/// </summary>
		protected override IIdentifiedBrickViewModel GetBrickViewModel()
		{
			if(ViewModel == null) throw new InvalidOperationException("ViewModel is null");
			return ViewModel.Bricks.OfType<IIdentifiedBrickViewModel>().SingleOrDefault(b => b.BrickId == brickIdThatChangedContext);
		}

		/// <summary>
		/// Paired with UnRegisterForHandlingResultWhenViewModelLoaded; both must see the same view
		/// model so the Loaded handler is really detached.
		/// </summary>
		protected override void RegisterForHandlingResultWhenViewModelLoaded()
		{
			if (ViewModel == null) return;
			ViewModel.Loaded += HandleValuesForKilledServices;
		}

		protected override void UnRegisterForHandlingResultWhenViewModelLoaded()
		{
			if (ViewModel == null) return;
			ViewModel.Loaded -= HandleValuesForKilledServices;
		}
		
		/// <summary>
		/// The menu is rebuilt because its items depend on the view model's form, task, draft and
		/// preview state.
		/// </summary>
		private void SmapContextChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			Activity?.InvalidateOptionsMenu();
			Activity?.CurrentFocus?.ClearFocus();
			smapsList?.Invalidate();
		}
		
		/// <summary>
		/// Turns the requested section index into an adapter position. With a linear layout manager
		/// the section is pinned to the top with offset 0; otherwise it is only scrolled into view.
		/// </summary>
		private void ViewModelOnRequestScrollToSection(object sender, SmapPresenterViewModel.RequestScrollToSectionEventArgs requestScrollToSectionEventArgs)
		{
			var adapter = smapsList?.GetAdapter() as JalrefenPresenterAdapter;
			if (adapter == null) return;
			var index = adapter.GetIndexOfSection(requestScrollToSectionEventArgs.SectionIndex);
			if (smapsList.GetLayoutManager() is LinearLayoutManager llm)
				llm.ScrollToPositionWithOffset(index, 0);
			else 
				smapsList.ScrollToPosition(index);
		}

		/// <summary>
		/// Outside a form page only the base menu is built. A task gets the rename-draft menu, and
		/// a draft not in preview gets the draft menu. Every other case gets the standard menu; for
		/// example, a draft in preview falls through to it, with transmit disabled.
		/// </summary>
		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			if (ViewModel == null || !ViewModel.IsFormPage)
			{
				base.OnCreateOptionsMenu(menu, inflater);
				return;
			}

			// A null smap counts as not a preview.
			var isPreview = ((ISmapViewModel)ViewModel.Smap)?.IsPreview ?? false;

			if (ViewModel.IsTask)
			{
				inflater.Inflate(Resource.Menu.RenameDraftMenu, menu);
			}
			else if (ViewModel.IsDraft && !isPreview)
			{
				inflater.Inflate(Resource.Menu.SmapPresenterDraftMenu, menu);
			}
			else
			{
				inflater.Inflate(Resource.Menu.SmapPresenterFragmentMenu, menu);
				menu.FindItem(Resource.Id.action_menu_item_tasktransmit)?.SetEnabled(!isPreview);
			}

			base.OnCreateOptionsMenu(menu, inflater);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.action_menu_item_tasktransmit:
					// The async commands are started without waiting; the item counts as handled
					// at once.
					ViewModel?.OpenRecordTransmissionChooserCommand.ExecuteAsync();
					return true;
				case Resource.Id.action_menu_item_print:
					ViewModel?.ShowPreviewReportCommand.ExecuteAsync();
					return true;
				case Resource.Id.action_menu_item_changedevice:
					ViewModel?.ChangeDeviceCommand.ExecuteAsync();
					return true;
				case Resource.Id.action_menu_item_deletedraft:
					ViewModel?.DeleteDraftCommand.ExecuteAsync();
					return true;
				// Both the submit and the rename items start task submission.
				case Resource.Id.action_menu_item_tasksubmit:
				case Resource.Id.action_menu_item_rename:
					ViewModel?.OpenTaskSubmissionCommand.ExecuteAsync();
					return true;
				case Resource.Id.action_menu_item_renamable_draft:
					ViewModel?.RenameRecordCommand.Execute();
					return true;
			}

			return base.OnOptionsItemSelected(item);
		}
		
		/// <summary>
		/// The dialog is built first but shown only when an activity is attached.
		/// </summary>
		private void OpenRenameRecordDialogInteractionOnRequested(object sender, MvxValueEventArgs<RenameRecordViewModel> e)
		{
			var dialog = new RenameDraftDialogFragment { DataContext = e.Value };
			var manager = Activity;
			if (manager != null)
			{
				dialog.Show(manager.SupportFragmentManager, "renameDraftDialog");
			}
		}

		/// <summary>
		/// Keeps the section overlay in step with scrolling: it tracks the current section, sets
		/// the header text and computes the overlay's alpha.
		/// </summary>
		private class SmapListScrollListener : RecyclerView.OnScrollListener
		{
			private readonly View headerView;
			private readonly SmapPresenterViewModel smapPresenterViewModel;
			private readonly View clickView;
			private SectionBrickViewModel lastSection;
			private readonly TextView headerText;

			public SmapListScrollListener(View headerView, SmapPresenterViewModel smapPresenterViewModel, View clickView)
			{
				this.headerView = headerView;
				this.smapPresenterViewModel = smapPresenterViewModel;
				this.clickView = clickView;
				headerText = this.headerView?.FindViewById<TextView>(Resource.Id.header_text);
			}

			public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
			{
				base.OnScrolled(recyclerView, dx, dy);
				// Resources are needed to convert the dp distances to pixels below.
				if (recyclerView.Resources == null) return;

				if (!(recyclerView.GetLayoutManager() is LinearLayoutManager llm) || headerText == null ||
				    headerView == null || clickView == null) return;

				// The fade ranges are 30 dp and 50 dp in pixels; at a density of 2 they are 60 px
				// and 100 px.
				var fullVisibilityDistance = TypedValue.ApplyDimension(ComplexUnitType.Dip, 30, recyclerView.Resources.DisplayMetrics);
				var fullVisibilityDistanceBottomOffset = TypedValue.ApplyDimension(ComplexUnitType.Dip, 50, recyclerView.Resources.DisplayMetrics);

				var recyclerAdapter = (MvxRecyclerAdapter)recyclerView.GetAdapter();
				
				var firstVisibleBrickPosition = llm.FindFirstVisibleItemPosition();
				if (firstVisibleBrickPosition == RecyclerView.NoPosition) return;
				var (firstVisibleSection, sectionPosition) = GetSectionBrickViewModelForBrickPosition(recyclerAdapter, firstVisibleBrickPosition);

				// Section flags are reset only when the first visible section changes, not on
				// every scroll step.
				if (lastSection != firstVisibleSection)
				{
					foreach (var section in smapPresenterViewModel.ActiveSections)
					{
						section.IsCurrentSection = false;
					}

					firstVisibleSection.IsCurrentSection = true;
					lastSection = firstVisibleSection;
				}
			    
				var headerAlpha = GetSectionHeaderBasedAlpha(llm, sectionPosition, fullVisibilityDistance);
				var dividerAlpha = GetSectionDividerBasedAlpha(llm, firstVisibleBrickPosition, fullVisibilityDistance, fullVisibilityDistanceBottomOffset, recyclerAdapter);
				
				// The lower alpha wins, so the overlay fades whenever either the section start or
				// the next divider is near the top.
				var finalAlpha = Math.Min(headerAlpha, dividerAlpha);
				
				headerView.Alpha = finalAlpha;
				
				if (headerText.Text != firstVisibleSection.Header)
				{
					headerText.Text = firstVisibleSection.Header;
					
					// Layout is requested at once and again 10 ms later so the click area follows
					// the new header text's size; the alpha is then set again.
					CorrectHeaderViewLayout();
					var looper = Looper.MainLooper;
					if (looper != null)
					{
						new Handler(looper).PostDelayed(CorrectHeaderViewLayout, 10); // delay
					}
					
					headerView.Alpha = finalAlpha;
				}
			    
				// A fully transparent overlay is removed from layout so it doesn't take clicks.
				headerView.Visibility = finalAlpha == 0 ? ViewStates.Gone : ViewStates.Visible;
			}

			private void CorrectHeaderViewLayout()
			{
				clickView?.RequestLayout();
			}

			/// <summary>
			/// Reads the Top of the item right after the section header. Top &gt; 0 gives 0, and
			/// Top &lt;= 0 gives -Top / distance capped at 1; with a 60 px distance, Top = -30
			/// gives 0.5 and Top = -90 gives 1. If that item is not laid out, Top is null and alpha
			/// stays 1.
			/// </summary>
			private static float GetSectionHeaderBasedAlpha(RecyclerView.LayoutManager llm, int secHeaderPosition, float fullVisibilityDistance)
			{
				int? belowOfSectionHeader = llm.FindViewByPosition(secHeaderPosition + 1)?.Top;
				var alpha = 1f;
				if (belowOfSectionHeader is <= 0)
				{
					alpha = -belowOfSectionHeader.Value / fullVisibilityDistance;
				}

				if (belowOfSectionHeader > 0)
				{
					alpha = 0;
				}

				if (alpha > 1)
				{
					alpha = 1;
				}

				return alpha;
			}

			/// <summary>
			/// Finds the first divider at or after the first visible item and shifts its Top up by
			/// the bottom offset. With 60 px and 100 px, Top = 130 gives 30 / 60 = 0.5, and Top =
			/// 80 gives -20, so 0. With no divider, or a divider not laid out, alpha stays 1. The
			/// int cast drops the fraction.
			/// </summary>
			private static float GetSectionDividerBasedAlpha(RecyclerView.LayoutManager llm, int firstPosition, float fullVisibilityDistance, float fullVisibilityDistanceBottomOffset, MvxRecyclerAdapter recyclerAdapter)
			{
				var sectionDividerPosition = GetSectionDividerBrickViewModelForBrickPosition(recyclerAdapter, firstPosition);
				if (sectionDividerPosition == null) return 1;
				var belowOfSectionDivider = llm.FindViewByPosition(sectionDividerPosition.Value)?.Top;

				if (belowOfSectionDivider != null)
				{
					belowOfSectionDivider = (int)(belowOfSectionDivider - fullVisibilityDistanceBottomOffset);
				}

				var alpha = 1f;
				if (belowOfSectionDivider >= 0)
				{
					alpha = belowOfSectionDivider.Value / fullVisibilityDistance;
				}

				if (belowOfSectionDivider < 0)
				{
					alpha = 0;
				}

				if (alpha > 1)
				{
					alpha = 1;
				}

				return alpha;
			}

			/// <summary>
			/// Walks backward from position until a section brick is found and returns it with its
			/// position; for items [Section, A, B], position 2 returns (Section, 0). Going below 0
			/// throws ArgumentOutOfRangeException.
			/// </summary>
			public static (SectionBrickViewModel brick, int position) GetSectionBrickViewModelForBrickPosition(IMvxRecyclerAdapter recyclerAdapter, int position)
			{
				while (true)
				{
					if (position < 0) throw new ArgumentOutOfRangeException(nameof(position));

					if (recyclerAdapter.GetItem(position) is SectionBrickViewModel sectionBrick)
						return (sectionBrick, position);

					position--;
				}
			}
			
			/// <summary>
			/// Walks forward from position and returns the first divider's position, or null once
			/// it passes ItemCount - 1; with five items and a divider at 4, starting at 3 returns
			/// 4.
			/// </summary>
			private static int? GetSectionDividerBrickViewModelForBrickPosition(MvxRecyclerAdapter recyclerAdapter, int position)
			{
				while (true)
				{
					if (position > recyclerAdapter.ItemCount - 1) return null;

					if (recyclerAdapter.GetItem(position) is SectionDividerBrickViewModel)
						return position;

					position++;
				}
			}
		}
	}
}
