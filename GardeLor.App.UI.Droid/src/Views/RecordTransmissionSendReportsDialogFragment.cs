/*
 * Shows the send results for SendReportSummaryViewModel as a modal alert dialog whose content is a
 * bound layout holding a divided list and a cancel button. The button dismisses the dialog. Back
 * can cancel it, but a touch outside cannot.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;
using MvvmCross.DroidX.RecyclerView;
using AndroidX.RecyclerView.Widget;
using GardeLor.App.Core.Runtime.ViewModel.RecordTransmissionChooser;
using AndroidX.Core.Content;
using System.Runtime;

namespace GardeLor.App.UI.Droid.Views
{
    [MvxViewFor(typeof(SendReportSummaryViewModel))]
    public class RecordTransmissionSendReportsDialogFragment : MvxDialogFragment<SendReportSummaryViewModel>
    {
        public override Dialog OnCreateDialog(Bundle? savedInstanceState)
        {
            // The binding context has to exist before BindingInflate, because the inflated
            // layout's bindings attach to it.
            this.EnsureBindingContextIsSet();

            // The view is inflated with no parent because the AlertDialog builder takes ownership
            // of it through SetView.
            var ignore = this.BindingInflate(Resource.Layout.fragment_record_send_results, null);

            var builder = new AlertDialog.Builder(Activity, Resource.Style.ThemeOverlay_MaterialComponents_Dialog_Alert);
            builder.SetView(ignore);

            var cancelButton = ignore.FindViewById(Resource.Id.cancelButton);
            var recyclerView = ignore.FindViewById<MvxRecyclerView>(Resource.Id.sendFormListItem);

            // The dialog cannot work without both views, so creating it fails at once rather than
            // showing an incomplete dialog.
            if (cancelButton == null || recyclerView == null)
                throw new Exception("View Element not found");

            cancelButton.Click += (_, _) => Dismiss();

            // A vertical divider drawn with the line_divider drawable separates the rows of the
            // results list.
            var dividerItemDecoration = new DividerItemDecoration(Context, DividerItemDecoration.Vertical)
            {
                Drawable = ContextCompat.GetDrawable(Context!, Resource.Drawable.line_divider),
            };
            recyclerView.AddItemDecoration(dividerItemDecoration);

            var dialog = builder.Create();
            dialog.SetCancelable(true);
            // The dialog stays cancelable by Back, but touches outside its window are ignored.
            dialog.SetCanceledOnTouchOutside(false);

            return dialog;
        }
    }
}
