/*
 * Opens a map at a fixed point. It first sends a geo URI to any installed map app, then falls back
 * to opening the given web URI in a browser. If neither launch finds an activity, it shows the
 * supplied alert. The constructor fixes the coordinates, label, fallback URI and alert, so
 * StartGoogleMaps needs no further setup and can be called repeatedly.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Application = Android.App.Application;

namespace GardeLor.App.UI.Droid.Helper
{
    public class GoogleMapsHelper
    {
        public GoogleMapsHelper(in double latitude, in double longitude, string label, Uri googleMapsUri, AlertConfig cantOpenMapAlertConfig)
        {
            Latitude             = latitude;
            Longitude            = longitude;
            Label                = label;
            GoogleMapsUri        = googleMapsUri;
            CantOpenMapAlertConfig = cantOpenMapAlertConfig;
        }

        private AlertConfig CantOpenMapAlertConfig { get; }

        private Uri GoogleMapsUri { get; }

        private string Label { get; }

        private double Latitude { get; }

        private double Longitude { get; }

        public async Task StartGoogleMaps()
        {
            // The browser is only tried when no activity handles the geo URI, so an installed map
            // app always takes precedence.
            var okay = StartNativeApp();
    
            if (!okay)
            {
                okay = StartBrowser();
            }

            if (okay)
            {
                return;
            }

            // Reached only when both launches threw ActivityNotFoundException.
            await UserDialogs.Instance.AlertAsync(CantOpenMapAlertConfig).ConfigureAwait(true);
        }

        private bool StartBrowser()
        {
            bool okay;
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(GoogleMapsUri.OriginalString));
            // NewTask is needed because the activity is started from the application context
            // rather than from an activity.
            intent.AddFlags(ActivityFlags.NewTask);
            try
            {
                Application.Context.StartActivity(intent);
                okay = true;
            }
            catch (ActivityNotFoundException)
            {
                okay = false;
            }
            
            return okay;
        }

        private bool StartNativeApp()
        {
            // Invariant culture keeps the decimal separator a dot, so 48.5 never becomes "48,5",
            // which would collide with the comma between the two coordinates.
            var latitudeString  = Latitude.ToString(CultureInfo.InvariantCulture);
            var longitudeString = Longitude.ToString(CultureInfo.InvariantCulture);
            // For latitude 48.5, longitude 2.25 and label Home, the URI becomes
            // geo:0,0?q=48.5,2.25(Home)?z=16.
            var uri             = Android.Net.Uri.Parse("geo:0,0?q=" + latitudeString + "," + longitudeString + "(" + Label + ")?z=16");

            var intent = new Intent(Intent.ActionView, uri);
            intent.AddFlags(ActivityFlags.NewTask);
            bool okay;
            try
            {
                Application.Context.StartActivity(intent);
                okay = true;
            }
            catch (ActivityNotFoundException)
            {
                okay = false;
            }
            
            return okay;
        }
    }
}
