/*
 * Specializes the popup menu adapter for failed record entries. The menu opens only when the
 * pressed row's stored data context is a FailedRecordEntryViewModel. Its retry, reopen and remove
 * items are toggled to suit that entry, and a chosen item runs the matching view model command.
 */
using System;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GardeLor.App.Core.Runtime.ViewModel.RecordEntry;

namespace GardeLor.App.UI.Droid.Helper
{
    public class FailedPopupMvxAdapter : PopupMvxRecyclerAdapter
    {
        /// <summary>
        /// Null whenever the data context stored by the base adapter for the pressed row is not a
        /// failed entry.
        /// </summary>
        private FailedRecordEntryViewModel RecordEntryViewModel =>
            dataContext as FailedRecordEntryViewModel;

        public FailedPopupMvxAdapter(Context viewContext) : base(viewContext)
        {
        }

        protected override bool ShouldShowMenu()
        {
            return RecordEntryViewModel != null;
        }

        protected override void PrepareMenuAdditionally(PopupMenu popupMenu)
        {
            if (popupMenu.Menu == null)
            {
                return;
            }
            
            var retryItem = popupMenu.Menu.FindItem(Resource.Id.action_retry_transmission);
            var reOpenItem = popupMenu.Menu.FindItem(Resource.Id.action_reopen_for_edit);
            var removeItem = popupMenu.Menu.FindItem(Resource.Id.action_remove_shared_successful);

            // Hides all three items when the context is not a failed entry, so none of them can be
            // chosen.
            if (RecordEntryViewModel == null)
            {
                retryItem?.SetVisible(false);
                reOpenItem?.SetVisible(false);
                removeItem?.SetVisible(false);
                return;
            }
            
            retryItem?.SetVisible(true);
            reOpenItem?.SetVisible(true);

            // Task entries keep retry and reopen but lose the remove item.
            if (RecordEntryViewModel.RecordEntry.IsTask)
            {
                removeItem?.SetVisible(false);
                return;
            }
            
            removeItem?.SetVisible(true);
        }

        protected override bool HandleMenuItemClick(IMenuItem item)
        {
            // Reports the click as unhandled when the context or item is missing, while ids not
            // listed below still count as handled.
            if (dataContext is not FailedRecordEntryViewModel failedRecordEntryViewModel || item == null)
            {
                return false;
            }
            
            switch (item.ItemId)
            {
                case Resource.Id.action_retry_transmission:
                    // ExecuteAsync is not awaited, so the click handler returns at once while the
                    // command carries on.
                    failedRecordEntryViewModel.RestartTransmissionCommand.ExecuteAsync();
                    return true;
                case Resource.Id.action_reopen_for_edit:
                    failedRecordEntryViewModel.ReopenForEditCommand.ExecuteAsync();
                    return true;
                case Resource.Id.action_remove_shared_successful:
                    failedRecordEntryViewModel.DeleteCommand.ExecuteAsync();
                    return true;
            }

            return true;
        }

        public FailedPopupMvxAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
