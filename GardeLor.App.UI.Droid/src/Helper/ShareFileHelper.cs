/*
 * Puts files into the app cache and hands them to other apps. StoreFile copies a stream into a
 * cache subfolder and returns the file; ShowFile and ShareFile turn such a file into a content URI
 * through the FileProvider whose authority is the package name plus .share, and start an activity
 * that views or sends it.
 */
using Android.App;
using Android.Content;
using AndroidX.Core.Content;
using Java.IO;
using NodaTime;
using NodaTime.Text;
using Stream = System.IO.Stream;

namespace GardeLor.App.UI.Droid.Helper
{
    public class ShareFileHelper
    {
        public static void ShowFile(File shareableFile, string contentType)
        {
            var fileUri = FileProvider.GetUriForFile(
                Application.Context,
                Application.Context.PackageName + ".share",
                shareableFile);

            var intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(fileUri, contentType);

            // NewTask is needed because the activity is started from the application context
            // rather than an activity, and GrantReadUriPermission lets the receiving app read the
            // content URI.
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission);
            Android.App.Application.Context.StartActivity(intent);
        }

        public static void ShareFile(File shareableFile, string contentType)
        {
            var fileUri = FileProvider.GetUriForFile(
                Application.Context,
                Application.Context.PackageName + ".share",
                shareableFile);

            var intent = new Intent(Intent.ActionSend);
            intent.SetType(contentType);

            // The file goes as a stream extra instead of intent data, as the send action expects.
            intent.PutExtra(Intent.ExtraStream, fileUri);
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission);
            Android.App.Application.Context.StartActivity(intent);
        }

        /// <summary>
        /// Copies a stream into a cache subfolder named by prefix; the file name is the base name
        /// cut to 60 characters, plus the local creation time and the original extension.
        /// </summary>
        public static File StoreFile(Stream stream, string name, Instant creationDate, string prefix)
        {
            var extension = System.IO.Path.GetExtension(name);

            //max 256 character for filename, truncate name for safety
            var trimmedName = System.IO.Path.GetFileNameWithoutExtension(name);
            if (trimmedName?.Length > 60)
                trimmedName = trimmedName.Remove(60);

            var checkDir = new File(Application.Context.CacheDir, prefix);
            if (!checkDir.Exists()) checkDir.Mkdirs();

            //create local cached file
            string localDate = creationDate.InZone(DateTimeZoneProviders.Tzdb.GetSystemDefault()).ToString("yyMMddHHmmss"
                , null);
            //co create zpecial file name
            var localFile = new File(System.IO.Path.Combine(checkDir.Path, trimmedName + "_" + localDate + extension));
            // A file with the same name and timestamp is reused without reading the stream, so
            // repeat calls for one attachment copy it only once.
            if (localFile.Exists()) return localFile;

            //copy it
            using (var outputStream = System.IO.File.OpenWrite(localFile.AbsolutePath))
            {
                // Copies in 4096-byte chunks until Read returns 0; the caller's stream is left
                // open and not rewound.
                var buf = new byte[4096];
                int len;
                while ((len = stream.Read(buf, 0, buf.Length)) > 0) outputStream.Write(buf, 0, len);
            }

            return localFile;
        }
    }
}
