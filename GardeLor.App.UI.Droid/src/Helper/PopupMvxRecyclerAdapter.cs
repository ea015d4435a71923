/*
 * An MvvmCross recycler adapter that attaches a popup menu to each bound row. On binding it hooks
 * long click, and optionally single click, on each MvxRecyclerViewHolder, so the row's data
 * context goes into the shared dataContext field and the menu opens from the row view. ShowMenu
 * inflates popupMenuResource and lets subclasses hide items through PrepareMenuAdditionally. It
 * shows the popup only if an item stays visible. Item clicks come back through OnMenuItemClick to
 * HandleMenuItemClick, which subclasses override and which by default dispatches on the stored
 * context to record, account or iteration entry commands.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using GardeLor.App.Core.Runtime.ViewModel.Account;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using GardeLor.App.Core.Runtime.ViewModel.RecordEntry;
using GardeLor.App.UI.Droid.Views;

namespace GardeLor.App.UI.Droid.Helper
{
    public class PopupMvxRecyclerAdapter : MvxRecyclerAdapter, PopupMenu.IOnMenuItemClickListener
    {
        private readonly Context viewContext;
        /// <summary>
        /// Data context of the row most recently pressed, read later by ShouldShowMenu,
        /// PrepareMenuAdditionally and HandleMenuItemClick in subclasses.
        /// </summary>
        protected object dataContext;
        /// <summary>
        /// Layout id of the menu to inflate; 0 means OpenMenu logs and shows nothing.
        /// </summary>
        public int popupMenuResource;
        /// <summary>
        /// Read in OnBindViewHolder, so it must be set before rows are bound to take effect; when
        /// true a plain click also opens the menu.
        /// </summary>
        public bool showMenuOnSingleClick;
        private FragmentActivity contextActivity;

        public PopupMvxRecyclerAdapter(Context viewContext) : base(MvxAndroidBindingContextHelpers.Current())
        {
            this.viewContext = viewContext;
            // Null when the context is not a FragmentActivity, in which case the rename dialog is
            // not shown.
            contextActivity = viewContext as FragmentActivity;
        }

        /// <summary>
        /// Used when the runtime wraps an existing Java object; viewContext and contextActivity are
        /// left unset here.
        /// </summary>
        public PopupMvxRecyclerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);
            // Rows not bound through an MvxRecyclerViewHolder only get a warning and no menu
            // handlers.
            if (holder is not MvxRecyclerViewHolder mvxRecyclerViewHolder)
            {
                Mvx.IoCProvider.Resolve<IMvxLog>()
                    .Warn("ViewHolder must be MvxRecyclerViewHolder");
                return;
            }

            if (showMenuOnSingleClick)
            {
                // Removing before adding keeps one subscription per handler when a recycled holder
                // is bound again; without it every rebind would add another menu opening per
                // click.
                mvxRecyclerViewHolder.Click -= SaveDataContext;
                mvxRecyclerViewHolder.Click += SaveDataContext;
                holder.ItemView.Click -= OpenMenu;
                holder.ItemView.Click += OpenMenu;
            }

            // Long click is hooked whatever showMenuOnSingleClick says.
            mvxRecyclerViewHolder.LongClick -= SaveDataContext;
            mvxRecyclerViewHolder.LongClick += SaveDataContext;
            holder.ItemView.LongClick -= OpenMenu;
            holder.ItemView.LongClick += OpenMenu;
        }

        /// <summary>
        /// Only a holder as sender updates the context; any other sender leaves the previous row's
        /// context in place.
        /// </summary>
        private void SaveDataContext(object mvxViewModel, EventArgs eventArgs)
        {
            if (mvxViewModel is MvxRecyclerViewHolder mvxRecyclerViewHolder)
            {
                dataContext = mvxRecyclerViewHolder.DataContext;
            }
        }

        private void OpenMenu(object sender, EventArgs e)
        {
            if (popupMenuResource == 0)
            {
                Mvx.IoCProvider.Resolve<IMvxLog>()
                    .Info("No Menu Resource set, not showing Menu");
                return;
            }

            // The sender is the row's ItemView, which becomes the popup's anchor.
            if (sender is not View popupMenuView)
            {
                Mvx.IoCProvider.Resolve<IMvxLog>()
                    .Warn("Could not show menu on View");
                return;
            }

            // Subclasses refuse the menu here based on the stored context.
            if (ShouldShowMenu())
            {
                ShowMenu(popupMenuView);
            }
        }

        public bool OnMenuItemClick(IMenuItem item)
        {
            return HandleMenuItemClick(item);
        }

        protected virtual bool ShouldShowMenu()
        {
            return true;
        }

        protected virtual bool HandleMenuItemClick(IMenuItem item)
        {
            // A null item counts as handled; record entries are routed to their own switch before
            // the account and iteration cases.
            if (item == null)
            {
                return true;
            }

            if (dataContext is IRecordEntryViewModel recordEntryViewModel)
            {
                return HandleMenuItemClickOnRecordViewModel(item.ItemId, recordEntryViewModel);
            }

            switch (item.ItemId)
            {
                case Resource.Id.action_remove_registered_account:
                    if (dataContext is not AccountItemViewModel accountItemViewModel)
                    {
                        return false;
                    }

                    accountItemViewModel.DeregisterAccountCommand.ExecuteAsync();
                    return true;
                case Resource.Id.action_iterationentry_duplicate:
                    if (dataContext is not IterationEntry iterationEntryViewModel)
                    {
                        return false;
                    }
                    
                    iterationEntryViewModel.RemoveIterationCommand.Execute();
                    return true;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Returns false when the id does not fit the entry's type, for example retry on an entry
        /// that is not a failed one, and for any unknown id.
        /// </summary>
        private bool HandleMenuItemClickOnRecordViewModel(int itemId, IRecordEntryViewModel recordEntryViewModel)
        {
            switch (itemId)
            {
                case Resource.Id.action_retry_transmission:
                    if (recordEntryViewModel is not FailedRecordEntryViewModel failedRecordEntryViewModel)
                    {
                        return false;
                    }

                    failedRecordEntryViewModel.RestartTransmissionCommand.ExecuteAsync();
                    return true;
                case Resource.Id.action_reopen_for_edit:
                    if (recordEntryViewModel is not FailedRecordEntryViewModel failedRecordEntryViewModel2)
                    {
                        return false;
                    }

                    failedRecordEntryViewModel2.ReopenForEditCommand.ExecuteAsync();
                    return true;
                // All three export ids run the same PDF command, for any record entry type.
                case Resource.Id.action_export_successful:
                case Resource.Id.action_export_submission:
                case Resource.Id.action_export:
                    recordEntryViewModel.ShowAsPdfCommand.ExecuteAsync();
                    return true;
                case Resource.Id.action_change_device:
                    if (recordEntryViewModel is not TaskRecordEntryViewModel taskRecordEntryViewModel2)
                    {
                        return false;
                    }

                    taskRecordEntryViewModel2.ChangeDeviceCommand.ExecuteAsync();
                    return true;
                case Resource.Id.action_transmission:
                case Resource.Id.action_showContent:
                    if (recordEntryViewModel is not TaskRecordEntryViewModel taskRecordEntryViewModel)
                    {
                        return false;
                    }

                    taskRecordEntryViewModel.OpenTaskSubmissionCommand.ExecuteAsync();
                    return true;
                case Resource.Id.action_remove_shared_successful:
                case Resource.Id.action_remove_shared_submission:
                    recordEntryViewModel.DeleteCommand.ExecuteAsync();
                    return true;
                case Resource.Id.action_rename:
                    if (recordEntryViewModel is not TaskRecordEntryViewModel renameTaskRecordEntryViewModel)
                    {
                        return false;
                    }

                    // Unsubscribing first keeps a single handler per view model, so repeated
                    // renames open one dialog each rather than one per earlier rename.
                    renameTaskRecordEntryViewModel.OpenRenameRecordDialogInteraction.Requested -= OpenRenameRecordDialogInteractionOnRequested;
                    renameTaskRecordEntryViewModel.OpenRenameRecordDialogInteraction.Requested += OpenRenameRecordDialogInteractionOnRequested;
                    ((MvxCommand) renameTaskRecordEntryViewModel.OpenRenameRecordDialogCommand).Execute();
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Runs when the view model requests the rename dialog: it binds a new
        /// RenameDraftDialogFragment to the supplied RenameRecordViewModel and shows it only if the
        /// adapter was built with a FragmentActivity.
        /// </summary>
        private void OpenRenameRecordDialogInteractionOnRequested(object sender, MvvmCross.Base.MvxValueEventArgs<GardeLor.App.Core.Runtime.ViewModel.RenameRecordDialog.RenameRecordViewModel> e)
        {
            var renameDraftDialogFragment = new RenameDraftDialogFragment {DataContext = e.Value};
            var activity = contextActivity;
            if (activity != null)
            {
                renameDraftDialogFragment.Show(activity.SupportFragmentManager, "renameDraftDialog");
            }
        }

        private void ShowMenu(View v)
        {
            var popup = new PopupMenu(viewContext, v);
            popup.MenuInflater?.Inflate(popupMenuResource, popup.Menu);
            popup.SetOnMenuItemClickListener(this);
            // Runs after inflation so subclasses can find the inflated items and hide them.
            PrepareMenuAdditionally(popup);
            // A menu with no visible items is not shown; a null Menu does not match the pattern
            // and still reaches Show.
            if (popup.Menu is { HasVisibleItems: false })
            {
                return;
            }

            popup.Show();
        }

        /// <summary>
        /// By default every inflated item stays as it is.
        /// </summary>
        protected virtual void PrepareMenuAdditionally(PopupMenu popupMenu)
        {
        }
    }
}
