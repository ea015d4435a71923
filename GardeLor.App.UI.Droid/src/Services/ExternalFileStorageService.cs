/*
 * Exports a stream to the user by writing it through ShareFileHelper into a "backups" folder,
 * stamped with the current time, and then offering it to other apps as a zip file. When no app can
 * handle it, a long toast is shown instead. Reading back from external storage is not supported.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Widget;

using NodaTime;

using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using ServiceAttribute = GardeLor.App.Core.Shared.IoC.ServiceAttribute;
using GardeLor.App.UI.Droid.Helper;

namespace GardeLor.App.UI.Droid.Services
{
    [Service(typeof(IExternalFileStorageService), ServiceBehaviour.Singleton, ServiceScope.Every)]
    public class ExternalFileStorageService : IExternalFileStorageService
    {
        private const string Prefix = "backups";

        /// <summary>
        /// Completes synchronously, so any exception other than ActivityNotFoundException is thrown
        /// from the call itself rather than through the returned task.
        /// </summary>
        public Task StoreInExternalStorage(Stream stream, string name)
        {
            try
            {
                //the last parameter is the folder prefix within the files dir
                var file = ShareFileHelper.StoreFile(stream, name, SystemClock.Instance.Now(), Prefix);
                ShareFileHelper.ShareFile(file, "application/zip");
            }
            catch (ActivityNotFoundException)
            {
                Toast.MakeText(Application.Context, Resource.String.no_app_for_zip, ToastLength.Long)?.Show();
            }

            return Task.CompletedTask;
        }

        public Task<Stream> GetFromExternalStorage(string fileName)
        {
            throw new NotSupportedException();
        }
    }
}
