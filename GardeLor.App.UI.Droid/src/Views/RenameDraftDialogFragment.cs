/*
 * Shows a rename dialog built from a bound layout. The dialog closes either from its own cancel
 * button or when the view model raises its close interaction. A one-way binding pushes
 * RenameRecordViewModel.CloseInteraction into the CloseInteraction property. The property's setter
 * moves the Requested subscription from the old interaction to the new one, so either path ends in
 * Dismiss.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Runtime.ViewModel.RenameRecordDialog;

namespace GardeLor.App.UI.Droid.Views
{
    public class RenameDraftDialogFragment : MvxDialogFragment
    {
        /// <summary>
        /// Holds the interaction the fragment is currently subscribed to, so the handler can be
        /// detached when the binding supplies a different one.
        /// </summary>
        IMvxInteraction? closeInteraction;
        public IMvxInteraction? CloseInteraction
        {
            get => closeInteraction;
            // The handler is unsubscribed from the previous interaction before the new one is
            // stored. This keeps at most one interaction able to dismiss the dialog, and a null
            // value simply clears the subscription.
            set
            {
                if (closeInteraction != null)
                    closeInteraction.Requested -= CloseInteractionRequested;

                closeInteraction = value;

                if (closeInteraction != null)
                    closeInteraction.Requested += CloseInteractionRequested;
            }
        }

        /// <summary>
        /// Any request from the bound interaction closes the dialog. The sender and arguments are
        /// ignored.
        /// </summary>
        void CloseInteractionRequested(object? sender, EventArgs e)
        {
            Dismiss();
        }

        public override Dialog OnCreateDialog(Bundle? savedInstanceState)
        {
            this.EnsureBindingContextIsSet();

            var ignore = this.BindingInflate(Resource.Layout.rename_draft_dialog, null);

            var builder = new AlertDialog.Builder(Activity, Resource.Style.ThemeOverlay_MaterialComponents_Dialog_Alert);
            builder.SetView(ignore);

            // A layout without the cancel button is treated as an error and throws instead of
            // producing a dialog that cannot be closed by a button.
            var cancelButton = ignore.FindViewById(Resource.Id.cancelButton);
            if (cancelButton != null)
                cancelButton.Click += (_, _) => Dismiss();
            else
                throw new Exception("CancelButton not found");


            // The binding is applied after the layout is inflated. From then on, each new
            // CloseInteraction value from the view model runs the property setter above.
            var set = this.CreateBindingSet<RenameDraftDialogFragment, RenameRecordViewModel>();
            set.Bind(this).For(v => v.CloseInteraction).To(vm => vm.CloseInteraction).OneWay();
            set.Apply();

            return builder.Create();
        }
    }
}
