/*
 * Popup menu adapter for successful record entries. The menu opens only for a
 * SuccessfulRecordEntryViewModel context. Delete is offered for every such entry, while PDF export
 * is offered only until a submission request has completed. The two items run the entry's delete
 * and PDF commands.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GardeLor.App.Core.Runtime.ViewModel.RecordEntry;

namespace GardeLor.App.UI.Droid.Helper
{
    public class SuccessfulPopupMvxAdapter : PopupMvxRecyclerAdapter
    {
        private SuccessfulRecordEntryViewModel RecordEntryViewModel =>
            dataContext as SuccessfulRecordEntryViewModel;

        public SuccessfulPopupMvxAdapter(Context viewContext) : base(viewContext)
        {
        }

        public SuccessfulPopupMvxAdapter(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Any successful entry gets the menu; PrepareMenuAdditionally then adjusts its items.
        /// </summary>
        protected override bool ShouldShowMenu()
        {
            if (RecordEntryViewModel == null)
            {
                return false;
            }
            
            return true;
        }

        protected override void PrepareMenuAdditionally(PopupMenu popupMenu)
        {
            var deleteItem = popupMenu.Menu?.FindItem(Resource.Id.action_remove_shared_successful);
            var exportItem = popupMenu.Menu?.FindItem(Resource.Id.action_export_successful);
            // Both items must exist in the inflated menu; if either is missing, neither is
            // toggled.
            if (deleteItem == null || exportItem == null)
            {
                return;
            }
            
            if (RecordEntryViewModel == null)
            {
                deleteItem.SetVisible(false);
                exportItem.SetVisible(false);
                return;
            }
            
            deleteItem.SetVisible(true);
            // Entries with a completed submission request lose the export item but keep delete.
            if (RecordEntryViewModel.HasCompletedSubmissionRequest)
            {
                exportItem.SetVisible(false);
            }
            else
            {
                exportItem.SetVisible(true);
            }
        }

        protected override bool HandleMenuItemClick(IMenuItem item)
        {
            // Unlike the base class, a missing item or context is reported as unhandled, while ids
            // not listed below are still reported as handled.
            if (dataContext is not SuccessfulRecordEntryViewModel successfulRecordEntryViewModel || item == null)
            {
                return false;
            }
            
            switch (item.ItemId)
            {
                case Resource.Id.action_remove_shared_successful:
                    successfulRecordEntryViewModel.DeleteCommand.Execute();
                    return true;
                case Resource.Id.action_export_successful:
                    successfulRecordEntryViewModel.ShowAsPdfCommand.Execute();
                    return true;
            }

            return true;
        }
    }
}
