/*
 * Popup menu adapter for task record entries. The menu is refused when the context is not a
 * TaskRecordEntryViewModel or the task has an error. Device change and transmission items are
 * hidden when the task is not available locally. Chosen items run the task's export, device
 * change, submission and delete commands.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GardeLor.App.Core.Runtime.ViewModel.RecordEntry;

namespace GardeLor.App.UI.Droid.Helper
{
    public class TaskPopupMvxAdapter : PopupMvxRecyclerAdapter
    {
        private TaskRecordEntryViewModel RecordEntryViewModel =>
            dataContext as TaskRecordEntryViewModel;

        public TaskPopupMvxAdapter(Context viewContext) : base(viewContext)
        {
        }

        public TaskPopupMvxAdapter(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override bool ShouldShowMenu()
        {
            if (RecordEntryViewModel == null || RecordEntryViewModel.HasError)
            {
                return false;
            }
            
            return true;
        }

        protected override void PrepareMenuAdditionally(PopupMenu popupMenu)
        {
            if (popupMenu.Menu == null)
            {
                return;
            }

            var changeDeviceMenuItem = popupMenu.Menu.FindItem(Resource.Id.action_change_device);
            var exportItem = popupMenu.Menu.FindItem(Resource.Id.action_export);
            var transmissionMenuItem = popupMenu.Menu.FindItem(Resource.Id.action_transmission);
            
            // Same test as ShouldShowMenu; when it fails, all three items are hidden.
            if (RecordEntryViewModel == null || RecordEntryViewModel.HasError)
            {
                changeDeviceMenuItem?.SetVisible(false);
                exportItem?.SetVisible(false);
                transmissionMenuItem?.SetVisible(false);
                return;
            }

            // Without local availability, export stays visible while device change and
            // transmission are hidden; nothing is set back to visible here because each popup is
            // freshly inflated in ShowMenu.
            if (!RecordEntryViewModel.IsLocalAvailable)
            {
                changeDeviceMenuItem?.SetVisible(false);
                transmissionMenuItem?.SetVisible(false);
            }
            
        }

        protected override bool HandleMenuItemClick(IMenuItem item)
        {
            // A missing context or item is reported as unhandled.
            if (dataContext is not TaskRecordEntryViewModel taskRecordEntryViewModel || item == null)
            {
                return false;
            }
            
            switch (item.ItemId)
            {
                // Both export ids run the same PDF command.
                case Resource.Id.action_export_submission:
                case Resource.Id.action_export:
                    taskRecordEntryViewModel.ShowAsPdfCommand.ExecuteAsync();
                    return true;
                case Resource.Id.action_change_device:
                    taskRecordEntryViewModel.ChangeDeviceCommand.ExecuteAsync();
                    return true;
                // Showing content and transmission both open the task submission.
                case Resource.Id.action_showContent:
                case Resource.Id.action_transmission:
                    taskRecordEntryViewModel.OpenTaskSubmissionCommand.ExecuteAsync();
                    return true;
                case Resource.Id.action_remove_shared_submission:
                    taskRecordEntryViewModel.DeleteCommand.ExecuteAsync();
                    return true;
            }
            

            // Ids not listed above are still reported as handled.
            return true;
        }
    }
}
