/*
 * Opens a PDF or an asset file in an external viewer app. Both paths copy the content through
 * ShareFileHelper.StoreFile into a "pdfs" folder, then ask ShareFileHelper to show it with the
 * given MIME type. If no app can handle that type, a long toast with a type-specific message
 * appears. The work is done synchronously and a completed task is returned.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Widget;

using NodaTime;

using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.NativeDeviceServices;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using ServiceAttribute = GardeLor.App.Core.Shared.IoC.ServiceAttribute;
using GardeLor.App.UI.Droid.Helper;

namespace GardeLor.App.UI.Droid.Services
{
    [Service(typeof(INativeFileDisplayService), ServiceBehaviour.Singleton, ServiceScope.Every)]
    public class NativeFileDisplayService : INativeFileDisplayService
    {
        private const string FolderPrefix = "pdfs";

        public Task ShowPdfOnDeviceAsync(DataRecordPdf dataRecordPdf, Instant creationDate)
        {
            try
            {
                //we store the file in a folder whose URI we control via FileProvider
                var file = ShareFileHelper.StoreFile(dataRecordPdf.Stream, dataRecordPdf.FileName, creationDate, FolderPrefix);
                ShareFileHelper.ShowFile(file, "application/pdf");
            }
            catch (ActivityNotFoundException)
            {
                Toast.MakeText(Application.Context, Resource.String.no_app_for_pdf, ToastLength.Long)?.Show();
            }

            return Task.CompletedTask;
        }

        public Task ShowFileOnDeviceAsync(string filePath, JalrefenAsset smapAsset)
        {
            // Nothing is shown when the asset lacks a file name or content type, since both are
            // needed to store the copy and to open it.
            if (smapAsset?.FileName == null || smapAsset.ContentType == null) return Task.CompletedTask;
            try
            {
                // The source file is opened read-only and closed as soon as the copy has been
                // stored; a missing file throws from File.Open rather than being caught below.
                using (var fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read))
                {
                    //we store the file in a folder whose URI we control via FileProvider
                    var file = ShareFileHelper.StoreFile(fileStream, smapAsset.FileName, SystemClock.Instance.Now(), FolderPrefix);
                    ShareFileHelper.ShowFile(file, smapAsset.ContentType);
                }
            }
            catch (ActivityNotFoundException)
            {
                int noActivityErrorText = GetNoActivityErrorText(smapAsset.ContentTypeIcon);
                Toast.MakeText(Application.Context, noActivityErrorText, ToastLength.Long)?.Show();
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Maps the asset's icon type to a toast message; DOC and any unlisted type both fall back
        /// to the xml message.
        /// </summary>
        private int GetNoActivityErrorText(ContentTypeIconEnum smapAssetContentTypeIcon)
        {
            switch (smapAssetContentTypeIcon)
            {
                case ContentTypeIconEnum.DOC: return Resource.String.no_app_for_xml;
                case ContentTypeIconEnum.PDF: return Resource.String.no_app_for_pdf;
                case ContentTypeIconEnum.TextFile: return Resource.String.no_app_for_txt;
                case ContentTypeIconEnum.Image: return Resource.String.no_app_for_image;
                default: return Resource.String.no_app_for_xml;
            }
        }
    }
}
