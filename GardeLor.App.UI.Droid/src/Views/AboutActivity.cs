/*
 * Shows the about screen: once MvvmCross setup is initialized, it inflates the layout, makes the
 * toolbar the action bar with an up arrow, and turns three text views into links without
 * underline. The privacy and terms-of-use texts and their targets come from the view model. The
 * third link keeps the text already in the layout and takes its target from a string resource.
 * Tapping the toolbar's navigation icon reaches OnClick, which asks the view model to close the
 * view.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.UI.Droid.Converter;
using System;
using Color = Android.Graphics.Color;

namespace GardeLor.App.UI.Droid.Views
{
    [Activity(Label = "About GardeLor", Theme = "@style/Theme.AppTheme", ScreenOrientation = ScreenOrientation.UserPortrait)]
    [MvxActivityPresentation]
    public class AboutActivity : MvxActivity<AboutViewModel>, View.IOnClickListener
    {
        protected override void OnCreate(Bundle? bundle)
        {
            // Setup must be complete before base.OnCreate, because the MvvmCross base activity
            // resolves the view model there, and ViewModel is read further down in this method.
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(this.ApplicationContext).EnsureInitialized();

            base.OnCreate(bundle);
            this.SetContentView(Resource.Layout.vie_about);
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            this.SetSupportActionBar(toolbar);
            // These calls only show the up arrow; its tap is routed through the click listener set
            // below, not through an options-menu handler.
            this.SupportActionBar?.SetDisplayHomeAsUpEnabled(true);
            this.SupportActionBar?.SetDisplayShowHomeEnabled(true);

            var toolbarTitle = FindViewById<TextView>(Resource.Id.toolbar_title) ?? throw new Exception("View toolbarTitle not found");
            toolbarTitle.Text = this.Resources?.GetString(Resource.String.about_title);

            toolbar?.SetNavigationOnClickListener(this);

            var privacyText = this.ViewModel.PrivacyText;
            var privacySpannableString = new SpannableStringBuilder(privacyText);
            // The span runs from 0 to the full length, so the whole text is one link; a
            // 14-character text gets a span over 0..14. InclusiveInclusive makes text inserted at
            // either edge part of the link too.
            privacySpannableString.SetSpan(new URLSpanNoUnderline(this.ViewModel.PrivacyUri.AbsoluteUri), 0, privacyText.Length, SpanTypes.InclusiveInclusive);

            var linkDataPrivacy = FindViewById<TextView>(Resource.Id.linkDataPrivacy);
            if (linkDataPrivacy == null) throw new Exception("View linkDataPrivacy not found");
            linkDataPrivacy.TextFormatted = privacySpannableString;
            // Without LinkMovementMethod the URL span would be drawn, but tapping it would not
            // open the link.
            linkDataPrivacy.MovementMethod = LinkMovementMethod.Instance;

            var termsOfUseText = this.ViewModel.TermsOfUseText;
            var termsOfUseSpannableString = new SpannableStringBuilder(termsOfUseText);
            termsOfUseSpannableString.SetSpan(new URLSpanNoUnderline(this.ViewModel.TermsOfUseUri.AbsoluteUri), 0, termsOfUseText.Length, SpanTypes.InclusiveInclusive);

            var linkTermsOfUse = FindViewById<TextView>(Resource.Id.linkTermsOfUse);
            if (linkTermsOfUse == null) throw new Exception("View linkTermsOfUse not found");
            linkTermsOfUse.TextFormatted = termsOfUseSpannableString;
            linkTermsOfUse.MovementMethod = LinkMovementMethod.Instance;

            var linkGardeLorCom = FindViewById<TextView>(Resource.Id.linkGardeLorCom);
            if (linkGardeLorCom == null) throw new Exception("View linkGardeLorCom not found");
            var mySmapText = linkGardeLorCom.Text;
            var mySmapSpannableString = new SpannableStringBuilder(mySmapText);
            // Here the text comes from the layout, so a null Text falls back to length 0 and gives
            // an empty span.
            mySmapSpannableString.SetSpan(new URLSpanNoUnderline(this.Resources?.GetString(Resource.String.gardelor_url)), 0, mySmapText?.Length??0, SpanTypes.InclusiveInclusive);
            linkGardeLorCom.TextFormatted = mySmapSpannableString;
            linkGardeLorCom.MovementMethod = LinkMovementMethod.Instance;
        }

        public void OnClick(View v)
        {
            // Only the toolbar's navigation button uses this listener, so every click here closes
            // the screen.
            this.ViewModel.CloseView();
        }
    }
}
