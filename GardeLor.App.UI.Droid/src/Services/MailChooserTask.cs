/*
 * Lets the user pick an email address from the device contacts. PickMailFromContactAsync first
 * asks for the contacts read permission. It then creates a pending TaskCompletionSource, publishes
 * a brick sub page request and starts the system pick activity. The awaited result arrives when
 * the activity result comes back, through either ProcessMvxIntentResult or
 * FinishFromActivityResult, and both read the address from the returned contact data row. The
 * service is registered as a singleton, so the pending task field is shared by all callers.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Provider;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Views.Base;
using MvvmCross.Plugin.Messenger;
using GardeLor.App.Core.Shared.IoC;
using ServiceAttribute = GardeLor.App.Core.Shared.IoC.ServiceAttribute;
using GardeLor.App.Core.Shared.Messages;
using GardeLor.App.UI.Droid.Helper;
using Uri = Android.Net.Uri;

namespace GardeLor.App.UI.Droid.Services
{
    [Service(typeof(IMailChooserTask), ServiceBehaviour.Singleton)]
    public class MailChooserTask : MvxAndroidTask, IMailChooserTask
    {
        private readonly IMvxMessenger messenger;
        /// <summary>
        /// Request code that routes the pick result back here; results carrying other codes are
        /// ignored.
        /// </summary>
        internal const int IntentRequestCode = 401;
        /// <summary>
        /// Pending pick, replaced on each call and set before the picker starts, so a result can
        /// complete it.
        /// </summary>
        private TaskCompletionSource<string> task;

        public MailChooserTask(IMvxMessenger messenger)
        {
            this.messenger = messenger;
        }

        public async Task<string> PickMailFromContactAsync(string brickId)
        {
            var permissionCheckResult = await RequestPermissionsAsync();

            if (!permissionCheckResult)
            {
                // Null tells the caller that permission was refused and the picker was never
                // started.
                return null;
            }

            task = new TaskCompletionSource<string>();

            // Request to change page immediately (instead of after intent is finished)
            messenger.Publish(new BrickSubPageRequestMessage(this, brickId, true));

            var intent = new Intent(Intent.ActionPick, ContactsContract.CommonDataKinds.Email.ContentUri);
            StartActivityForResult(IntentRequestCode, intent);

            return await task.Task;
        }

        private static async Task<bool> RequestPermissionsAsync()
        {
            var results = await Mvx.IoCProvider.Resolve<PermissionService>()
                .RequestPermissionAsync(Manifest.Permission.ReadContacts);

            // Every requested permission must be granted; otherwise a toast is shown and false is
            // returned.
            if (results.All(p => p.Value == PermissionService.PermissionStatus.Granted))
            {
                return true;
            }

            Activity activity = Mvx.IoCProvider
                .Resolve<IMvxAndroidCurrentTopActivity>()
                .Activity;

            // Shows the rationale text when Android still allows asking again, and the denied text
            // otherwise.
            var res = ActivityCompat.ShouldShowRequestPermissionRationale(activity, Manifest.Permission.ReadContacts)
                         ? activity.Resources?.GetString(Resource.String.contact_request_permission_message)
                         : activity.Resources?.GetString(Resource.String.contact_request_permission_denied_message);
            var toast = new ToastConfig(res ?? "")
            {
                BackgroundColor = Color.FromArgb(ContextCompat.GetColor(global::Android.App.Application.Context,
                                                                        Resource.Color.accent)),
                MessageTextColor = Color.White
            };
            UserDialogs.Instance.Toast(toast);

            return false;
        }

        protected override void ProcessMvxIntentResult(MvxIntentResultEventArgs result)
        {
            if (result == null || result.RequestCode != IntentRequestCode)
            {
                return;
            }

            // Without a returned URI the pending task is not completed here.
            Uri uri = result.Data?.Data;

            if (uri == null)
            {
                return;
            }

            DoOnActivity(a =>
            {
                var mail = GetMailFromUri(a, uri);

                // A null mail, from an empty cursor, still completes the task with null.
                task?.SetResult(mail);
            });
        }

        public string GetMailFromUri(Activity a, Uri uri)
        {
            ICursor cursor = a.ContentResolver?.Query(uri, null, null, null, null);

            if (cursor == null || !cursor.MoveToFirst())
            {
                return null;
            }

            // Reads the first row's data1 column, which for the email content URI holds the
            // address.
            return cursor.GetString(cursor.GetColumnIndex("data1"));
        }

        /// <summary>
        /// Second completion path, fed by an activity: returns false when no pick is pending or no
        /// address was found, and true when the task is already completed or becomes completed
        /// here.
        /// </summary>
        public bool FinishFromActivityResult(Activity activity, Uri uri)
        {
            if (task == null)
            {
                return false;
            }

            // A task already completed, for example by ProcessMvxIntentResult, counts as success
            // without the URI being read again.
            if (task.Task.IsCompleted)
            {
                return true;
            }

            var mail = GetMailFromUri(activity, uri);

            if (mail == null)
            {
                return false;
            }

            task.SetResult(mail);
            return true;
        }
    }
}
