/*
 * Material button that opens a map location when clicked. Its click handler does nothing until
 * Latitude, Longitude, Label, GoogleMapsUri and CantOpenMapAlertConfig are all set, then passes
 * them to GoogleMapsHelper and awaits StartGoogleMaps.
 */
using Acr.UserDialogs;
using Android.Content;
using Android.Text.Method;
using Android.Util;
using Google.Android.Material.Button;
using GardeLor.App.UI.Droid.Helper;
using System;
using EventArgs = System.EventArgs;
using Uri = System.Uri;

namespace GardeLor.App.UI.Droid.Controls
{

    public class GpsLinkButton : MaterialButton
    {
        /// <summary>
        /// Text label for the location
        /// </summary>
        public string Label { get; set; }

        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public AlertConfig CantOpenMapAlertConfig { get; set; }

        public Uri GoogleMapsUri { get; set; }

        public GpsLinkButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // LinkMovementMethod lets link spans in the button text respond to taps.
            MovementMethod = LinkMovementMethod.Instance;
            Click += OnClick;
        }

        private async void OnClick(object sender, EventArgs eventArgs)
        {
            if (Latitude == null || Longitude == null || Label == null || GoogleMapsUri == null || CantOpenMapAlertConfig == null)
            {
                return;
            }

            // A new helper is built on each click, so property changes take effect on the next
            // tap.
            var googleMapsHelper = new GoogleMapsHelper(Latitude.Value, Longitude.Value, Label, GoogleMapsUri, CantOpenMapAlertConfig);
            await googleMapsHelper.StartGoogleMaps();
        }
    }
}
