/*
 * A base fragment that shows a list of bricks and carries results from external activities
 * (barcode scanner, mail chooser, picture chooser) across a recreated fragment to the brick that
 * asked for them. While a brick has a subpage request open, its id comes from the messenger and
 * OnSaveInstanceState saves it; OnCreateView reads it back as brickIdThatChangedContext, along
 * with the picture chooser's saved state. On attach, the fragment either handles the result the
 * SmapActivity is holding or subscribes to the activity's ResultHandler. A result that its service
 * does not finish itself is stashed, and the subclass is asked to register for its view model's
 * load. HandleValuesForKilledServices then writes the stashed value into the brick that
 * GetBrickViewModel returns.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Plugin.Messenger;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.NativeDeviceServices;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Runtime;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel.PhotoBrick;
using GardeLor.App.Core.Shared.Messages;
using GardeLor.App.UI.Droid.Helper;
using GardeLor.App.UI.Droid.Services;

namespace GardeLor.App.UI.Droid.Views
{
    public abstract class
        AbstractBrickListPresenterFragment<T> : BaseNoDrawerFragment<T>, View.IOnClickListener,
        View.IOnFocusChangeListener where T : class, IClosableViewModel
    {
        /// <summary>
        /// Saved-state key: OnSaveInstanceState writes brickIdRequestingSubPage under it, and
        /// OnCreateView reads the value into brickIdThatChangedContext.
        /// </summary>
        private const string subpagebrickid = "SubPageBrickName";
        private const string pictureChooserData = "PictureChooserData";
        /// <summary>
        /// Set from BrickSubPageRequestMessage and cleared when the message reports Completed, so
        /// it is non-null only while a subpage request is open.
        /// </summary>
        private string? brickIdRequestingSubPage;

        /// <summary>
        /// Holding the token keeps the messenger subscription alive, because MvvmCross ends a
        /// subscription once its token is collected.
        /// </summary>
        private MvxSubscriptionToken? brickContextChangeRequestSubscription;

        protected MvxRecyclerView? smapsList;

        /// <summary>
        /// The brick a restored result belongs to. Each result handler checks it and drops the
        /// result when it is null.
        /// </summary>
        protected string? brickIdThatChangedContext;
        private Stream? restoredFileStream;

        private string? restoredBrickResult;

        protected AbstractBrickListPresenterFragment()
        {
            AttachCalled += OnAttachCalled;
        }

        public void OnClick(View v)
        {
            Activity.OnBackPressed();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle? savedInstanceState)
        {
            // A non-null bundle means the fragment is being recreated, so the values that
            // OnSaveInstanceState wrote are read back.
            if (savedInstanceState != null)
            {
                brickIdThatChangedContext = savedInstanceState.GetString(subpagebrickid);
                var pictureChooserBundle = savedInstanceState.GetBundle(pictureChooserData);
                // Only the concrete PictureChooser can reload its state; any other implementation
                // of IPictureChooser is skipped.
                if (pictureChooserBundle != null &&
                    Mvx.IoCProvider.Resolve<IPictureChooser>() is PictureChooser pictureChooser)
                {
                    pictureChooser.LoadSaveStateBundle(pictureChooserBundle);
                }
            }

            var view = base.OnCreateView(inflater, container, savedInstanceState);

            var messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            // Each call to OnCreateView subscribes again and replaces the previous token.
            brickContextChangeRequestSubscription = messenger.Subscribe<BrickSubPageRequestMessage>(OnBrickSubPageRequest);

            // Get supportActionBar and set visibility to true
            CompatActivity?.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            CompatActivity?.SupportActionBar.SetDisplayShowHomeEnabled(true);

            // Setup back arrow click
            Toolbar?.SetNavigationOnClickListener(this);

            // Layouts without an smapsList view return early and get no adapter.
            smapsList = view.FindViewById<MvxRecyclerView>(Resource.Id.smapsList);
            if (smapsList == null)
            {
                return view;
            }

            // The adapter receives the Android binding context, cast from BindingContext, and this
            // fragment.
            smapsList.Adapter = new JalrefenPresenterAdapter((MvvmCross.Platforms.Android.Binding.BindingContext.IMvxAndroidBindingContext)BindingContext, this);

            return view;
        }
        
        /// <summary>
        /// Called after a result has been stashed. Implementations attach
        /// HandleValuesForKilledServices to their view model's load, and the unregister method
        /// detaches it.
        /// </summary>
        protected abstract void RegisterForHandlingResultWhenViewModelLoaded();
        protected abstract void UnRegisterForHandlingResultWhenViewModelLoaded();

        /// <summary>
        /// Throws unless the host is a SmapActivity. With no pending result, the handler is removed
        /// and then added, so repeated attaches leave one subscription. A pending result is handled
        /// at once and then cleared so it is not handled twice.
        /// </summary>
        private void OnAttachCalled(object? sender,
            MvxValueEventArgs<Context> e)
        {
            if (!(e.Value is SmapActivity smapActivity))
            {
                throw new Java.Lang.IllegalStateException("Activity of wrong type");
            }

            if (smapActivity.UnhandledResult == null)
            {
                smapActivity.ResultHandler -= HandleUnhandledActivityResult;
                smapActivity.ResultHandler += HandleUnhandledActivityResult;
            }
            else
            {
                HandleUnhandledActivityResult(smapActivity.UnhandledResult);
                smapActivity.UnhandledResult = null;
            }
        }

        /// <summary>
        /// Only an EditText gaining focus sets the flag on the activity; focus loss and other views
        /// are ignored.
        /// </summary>
        public void OnFocusChange(View? v, bool hasFocus)
        {
            if (!(v is EditText) || !hasFocus)
            {
                return;
            }

            if (Activity is SmapActivity smapActivity)
            {
                smapActivity.editTextGotFocus = true;
            }
        }

        /// <summary>
        /// Routes a result by its request code and ignores unknown codes. Any exception thrown by a
        /// handler is caught here and does not reach the activity.
        /// </summary>
        private void HandleUnhandledActivityResult(SmapActivity.UnhandledActivityResult unhandledResult)
        {
            try
            {
                global::Android.Util.Log.Info("gardeLor", $"Handling Result {unhandledResult.requestCode}, {unhandledResult.data}");

                switch (unhandledResult.requestCode)
                {
                    case BarcodeScannerService.ActivityResultRequestCode:
                        HandleBarcodeResult(unhandledResult.data);
                        break;
                    case MailChooserTask.IntentRequestCode:
                        HandleMailBrickResult(unhandledResult.data);
                        break;
                    // Both codes go to image handling, which passes the code on to the picture
                    // chooser.
                    case 30001:
                    case 30002:
                        HandleImageBrickResult(unhandledResult.requestCode, unhandledResult.resultCode, unhandledResult.data);
                        break;
                }

            }
            catch (Exception)
            {
                // empty
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Base state is written first. The brick id is saved only while a subpage request is
            // open.
            base.OnSaveInstanceState(outState);
            if (outState == null)
            {
                return;
            }

            if (brickIdRequestingSubPage != null)
            {
                outState.PutString(subpagebrickid, brickIdRequestingSubPage);
            }

            if (Mvx.IoCProvider.Resolve<IPictureChooser>() is PictureChooser pictureChooser)
            {
                var saveStateBundle = pictureChooser.GetSaveStateBundle();

                if (saveStateBundle != null)
                {
                    outState.PutBundle(pictureChooserData, saveStateBundle);
                }
            }
        }
        
        /// <summary>
        /// Without a pending brick the result is ignored. The chooser hands any picture stream back
        /// through RestoredPictureRequest. Registration happens even when the resolved chooser is
        /// not the concrete PictureChooser.
        /// </summary>
        private void HandleImageBrickResult(int requestCode, Result resultCode, Intent data)
        {
            if (brickIdThatChangedContext == null)
            {
                return;
            }

            if (Mvx.IoCProvider.Resolve<IPictureChooser>() is PictureChooser pictureChooser)
            {
                pictureChooser.ProcessRestoredUrlResult(requestCode, resultCode, data, RestoredPictureRequest);
            }

            RegisterForHandlingResultWhenViewModelLoaded();
        }

        private void HandleBarcodeResult(Intent data)
        {
            if (!(Mvx.IoCProvider.Resolve<IBarcodeScannerService>() is BarcodeScannerService
            barcodeScannerService))
            {
                return;
            }

            if (data == null)
            {
                return;
            }

            // A true return means the scanner service finished the scan itself, so nothing is
            // stashed for restore.
            if (barcodeScannerService.FinishScanFromActivityResult(data.Extras))
            {
                return;
            }

            if (brickIdThatChangedContext == null)
            {
                return;
            }

            // Stores the scanned text extra, which may be null, for the brick named by
            // brickIdThatChangedContext.
            restoredBrickResult = data.Extras?.GetString(BarcodeScannerService.ActivityResultTextId);
            RegisterForHandlingResultWhenViewModelLoaded();
        }

        private void HandleMailBrickResult(Intent data)
        {
            // The order matches the barcode path: a missing URI is ignored, a chooser that
            // finishes the request itself consumes the result, and only otherwise is the mail read
            // from the URI and stashed.
            if (!(Mvx.IoCProvider.Resolve<IMailChooserTask>() is IMailChooserTask mailChooser))
            {
                return;
            }

            var uri = data?.Data;
            if (uri == null)
            {
                return;
            }

            if (mailChooser.FinishFromActivityResult(Activity, uri))
            {
                return;
            }

            if (brickIdThatChangedContext == null)
            {
                return;
            }

            restoredBrickResult = mailChooser.GetMailFromUri(Activity, uri);
            RegisterForHandlingResultWhenViewModelLoaded();
        }

        private void OnBrickSubPageRequest(BrickSubPageRequestMessage subPageRequestMessage)
        {
            // A completed request clears the id; any other request records the brick id for
            // saving.
            brickIdRequestingSubPage = subPageRequestMessage.Completed ? null : subPageRequestMessage.BrickId;
        }

        private void RestoredPictureRequest(Stream? stream)
        {
            restoredFileStream = stream;
        }

        /// <summary>
        /// Unregisters first, so each registration applies the stash at most once. A photo brick
        /// saves the stream; a scan brick sets the text only when it is non-null; an email brick
        /// takes the text even when it is null.
        /// </summary>
        protected async void HandleValuesForKilledServices()
        {
            UnRegisterForHandlingResultWhenViewModelLoaded();

            var brickViewModel = GetBrickViewModel();

            switch (brickViewModel)
            {
                case PhotoBrickViewModel photoBrickViewModel:
                {
                    if (restoredFileStream == null)
                    {
                        return;
                    }

                    await photoBrickViewModel.SaveFromStreamAsync(restoredFileStream);
                }
                    // The photo and scan branches return here and skip the reset below, so only
                    // the email branch clears restoredBrickResult.
                    return;

                case ScanCodeBrickViewModel scanCodeBrickViewModel:
                {
                    if (restoredBrickResult != null)
                    {
                        scanCodeBrickViewModel.SetValue(restoredBrickResult);
                    }
                }
                    return;

                case EmailBrickViewModel emailBrickViewModel:
                {
                    emailBrickViewModel.Value = restoredBrickResult;
                }

                    break;
            }

            restoredBrickResult = null;
        }

        /// <summary>
        /// Returns the brick matching brickIdThatChangedContext, or null, to
        /// HandleValuesForKilledServices.
        /// </summary>
        protected abstract IIdentifiedBrickViewModel? GetBrickViewModel();
    }
}
