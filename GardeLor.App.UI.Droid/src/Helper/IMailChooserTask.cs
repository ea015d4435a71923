/*
 * Declares picking a mail address from contacts for a brick id, and reading an address from an
 * activity's result URI.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Net;

namespace GardeLor.App.UI.Droid.Helper;

public interface IMailChooserTask
{
    bool FinishFromActivityResult(Activity activity, Uri uri);

    Task<string> PickMailFromContactAsync(string brickId);

    string GetMailFromUri(Activity a, Uri uri);
}
