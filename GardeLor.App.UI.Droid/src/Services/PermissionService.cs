/*
 * Requests Android runtime permissions and returns a status for each requested name. Permissions
 * that are already granted are recorded at once. If any are missing, a system request with code 26
 * is started, and the returned task waits until OnRequestPermissionsResult fills in the rest and
 * completes it; the hosting activity must forward that callback. Only one request is pending at a
 * time, so starting a new one cancels the previous task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using AndroidX.Core.App;
using AndroidX.Core.Content;

using Android.App;
using Android.Content.PM;
using Android.Runtime;

using MvvmCross;
using MvvmCross.Exceptions;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android;

using GardeLor.App.Core.Shared.IoC;
using ServiceAttribute = GardeLor.App.Core.Shared.IoC.ServiceAttribute;

namespace GardeLor.App.UI.Droid.Services
{
    [Service(typeof(PermissionService), ServiceBehaviour.Singleton, ServiceScope.Every)]
    public class PermissionService
    {
        public const int PermissionRequestCode = 26;

        /// <summary>
        /// Guards the results dictionary, which both the request method and the callback write.
        /// </summary>
        private readonly object locker = new object();
        private Dictionary<string, PermissionStatus> results = new Dictionary<string, PermissionStatus>();
        private TaskCompletionSource<Dictionary<string, PermissionStatus>> tcs;

        public async Task<Dictionary<string, PermissionStatus>> RequestPermissionAsync(params string[] permissions)
        {
            // A still-pending earlier request is cancelled, so its awaiting caller sees a
            // cancellation instead of a result.
            if (tcs != null && !tcs.Task.IsCompleted)
            {
                tcs.SetCanceled();
                tcs = null;
            }

            lock (locker)
            {
                results = new Dictionary<string, PermissionStatus>();
            }

            Activity activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            if (activity == null)
            {
                // Without a foreground activity nothing can be asked, and results was just reset,
                // so every requested permission is reported as Unknown.
                return HandleNoActivity(permissions);
            }

            List<string> missingPermissions = new List<string>();

            foreach (string permission in permissions)
            {
                // Check whether permissions have already been granted
                if (ContextCompat.CheckSelfPermission(activity, permission) == Permission.Denied)
                {
                    missingPermissions.Add(permission);
                }
                else
                {
                    lock (locker)
                    {
                        results.Add(permission, PermissionStatus.Granted);
                    }
                }
            }

            // Check whether ALL permissions have been granted. If so, return
            if (missingPermissions.Count == 0)
            {
                return results;
            }

            // The system request passes the full list, not just the missing names; the callback
            // keeps the Granted entries already recorded and fills in only the new names.
            tcs = new TaskCompletionSource<Dictionary<string, PermissionStatus>>();

            ActivityCompat.RequestPermissions(activity, permissions, PermissionRequestCode);

            return await tcs.Task.ConfigureAwait(false);
        }

        private Dictionary<string, PermissionStatus> HandleNoActivity(string[] permissions)
        {
            var statuses = results;
            foreach (string permission in permissions)
            {
                if (!statuses.ContainsKey(permission))
                {
                    statuses.Add(permission, PermissionStatus.Unknown);
                }
            }

            return statuses;
        }

        /// <summary>
        /// Completes the pending request with Granted or Denied for each name from the system
        /// callback. The callback is ignored when it carries another request code, when no request
        /// is pending, or when it arrives after the request was cancelled.
        /// </summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Ignore all requests except the ones initiated here.
            if (requestCode != PermissionRequestCode)
            {
                return;
            }

            if (tcs == null)
            {
                return;
            }

            for (int i = 0; i < permissions.Length; i++)
            {
                if (tcs.Task.Status == TaskStatus.Canceled)
                {
                    return;
                }

                lock (locker)
                {
                    // Existing entries win, so a permission found granted up front keeps that
                    // status.
                    if (!results.ContainsKey(permissions[i]))
                    {
                        results.Add(permissions[i], grantResults[i] == Permission.Granted ? PermissionStatus.Granted : PermissionStatus.Denied);
                    }
                }
            }

            tcs.SetResult(results);
        }

        public enum PermissionStatus
        {
            Denied,
            Granted,
            Unknown
        }
    }
}
