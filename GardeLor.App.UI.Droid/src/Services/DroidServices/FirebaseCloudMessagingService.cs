/*
 * Receives Firebase Cloud Messaging callbacks. A new registration token is saved in the private
 * "Global" shared preferences under the FCMRegistrationToken key. Each incoming message's data
 * payload is handed to the IPushMessageHandler from the MvvmCross container, as a string-to-object
 * dictionary.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Extensions;
using Android.Util;
using Firebase.Messaging;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using GardeLor.App.Core.Shared.Contract;

namespace GardeLor.App.UI.Droid.Services.DroidServices
{
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseCloudMessagingService : FirebaseMessagingService
    {
        internal const string FCMRegistrationToken = "FCMRegistrationToken";

        public override void OnNewToken(string refreshedToken)
        {
            Log.Debug("InstanceIdService", "Refreshed token received");
            this.StoreRegistrationToken(refreshedToken);
        }

        void StoreRegistrationToken(string token)
        {
            var prefs = this.GetSharedPreferences("Global", FileCreationMode.Private);
            if (prefs == null)
            {
                return;
            }
            
            var editor = prefs.Edit();
            _ = editor?.PutString(FCMRegistrationToken, token);
            // Commit writes the preference synchronously before the callback returns.
            editor?.Commit();
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            Log.Debug("PushListenerService", "Got FCM Message!");

            // A message that arrives before the MvvmCross IoC container exists is dropped, because
            // the handler cannot be resolved yet.
            if (MvxSingleton<IMvxIoCProvider>.Instance is null)
            {
                return;
            }

            message.GetNotification();

            Mvx.IoCProvider.Resolve<IPushMessageHandler>().HandlePushMessage(message.Data.ToDictionary(s => s.Key, s => (object) s.Value));
        }
    }
}
