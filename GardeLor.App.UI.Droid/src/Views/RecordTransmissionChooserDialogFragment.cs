/*
 * Dialog fragment for choosing how to send records, built as a plain AlertDialog around a layout
 * inflated with bindings. The view model's CloseInteraction is bound one way onto this fragment's
 * property. That property's setter moves the Requested subscription, so a request dismisses the
 * dialog. An email hint label shows a count-based text with a link-colored tail. Tapping the label
 * opens a second dialog listing the send report summary.
 */
using System;

using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;

using AndroidX.Core.Content;

using Java.Lang;

using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;
using MvvmCross.Views;

using GardeLor.App.Core.Runtime.ViewModel.RecordTransmissionChooser;

using Object = Java.Lang.Object;

namespace GardeLor.App.UI.Droid.Views
{
    [MvxViewFor(typeof(RecordTransmissionChooserViewModel))]
    public class RecordTransmissionChooserDialogFragment : MvxDialogFragment<RecordTransmissionChooserViewModel>
    {
        /// <summary>
        /// Backing field; the property setter keeps exactly one Requested handler, on the current
        /// interaction.
        /// </summary>
        private IMvxInteraction closeInteraction;

        private RecordTransmissionChooserViewModel ChooserViewModel => ViewModel;

        /// <summary>
        /// Wrapper for the Interaction of the testable ViewModels,
        /// Using IMvxInteraction<> CloseInteraction {get;set;} was not possible, reason is unknown
        /// </summary>
        // ReSharper disable once MemberCanBePrivate.Global
        public IMvxInteraction CloseInteraction
        {
            get => closeInteraction;
            set
            {
                // Unhooks the old interaction first, so it can no longer dismiss this dialog.
                if (closeInteraction != null)
                {
                    closeInteraction.Requested -= CloseInteractionRequested;
                }

                closeInteraction = value;
                if (closeInteraction != null)
                {
                    closeInteraction.Requested += CloseInteractionRequested;
                }
            }
        }

        private void CloseInteractionRequested(object sender, EventArgs e)
        {
            Dismiss();
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The binding context must exist before BindingInflate and CreateBindingSet use it.
            this.EnsureBindingContextIsSet();
            // Using devil of a view here with all the suffering of the falling back onto plain android dialogs because of some mvvm problems of handling bindings in DialogFragments... >:(
            var view = this.BindingInflate(Resource.Layout.record_transmission_chooser, null);

            var builder = new AlertDialog.Builder(Activity, Resource.Style.Theme_MaterialComponents_DayNight_Dialog);
            builder.SetView(view);

            // The layout must contain CancelButton and EmailHint; if either is missing, an
            // exception is thrown while the dialog is created.
            var cancelButton = view.FindViewById(Resource.Id.CancelButton);
            if (cancelButton != null)
            {
                cancelButton.Click += ((_, _) => Dismiss());
            }
            else
            {
                throw new System.Exception("CancelButton not found");
            }

            // binding
            var bindingSet = this.CreateBindingSet<RecordTransmissionChooserDialogFragment, RecordTransmissionChooserViewModel>();
            bindingSet.Bind(this)
                      .For(v => v.CloseInteraction)
                      .To(vm => vm.CloseInteraction)
                      .OneWay();
            bindingSet.Apply();

            // Checked before SendReportSummary is read below.
            if (ChooserViewModel == null)
            {
                throw new System.Exception("ViewModel has wrong type");
            }

            TextView emailHint = view.FindViewById<TextView>(Resource.Id.EmailHint);
            if (emailHint != null)
            {
                emailHint.Click += ((_, _) => ShowEmailHint());
                emailHint.TextFormatted = GetEmailHintText(ChooserViewModel.SendReportSummary.Count);
            }
            else
            {
                throw new System.Exception("CancelButton not found");
            }

            return builder.Create();
        }

        /// <summary>
        /// Part 1 is formatted with the count and part 2 is appended in smap_link color. Example:
        /// with a 12-character part 1 and an 8-character part 2, the span covers indices 12 to 20,
        /// so only part 2 is colored.
        /// </summary>
        private ICharSequence GetEmailHintText(in int count)
        {
            var labelPart1 = Resources.GetString(Resource.String.recordTransmissionPart1, count);
            var labelPart2 = Resources.GetText(Resource.String.recordTransmissionPart2);
            if (labelPart1 == null || labelPart2 == null)
            {
                throw new System.Exception("String Resources missing");
            }

            var text = new SpannableStringBuilder(labelPart1);
            text.Append(labelPart2);
            text.SetSpan(new ForegroundColorSpan(new Color(ContextCompat.GetColor(Context, Resource.Color.smap_link))),
                labelPart1.Length, labelPart1.Length + labelPart2.Length, SpanTypes.ExclusiveExclusive);

            return text;
        }

        private void ShowEmailHint()
        {
            // The nested dialog gets the summary directly as its DataContext and is shown on the
            // activity's fragment manager with the tag reportsDialogFragment.
            var smapListMenuFragment = new RecordTransmissionSendReportsDialogFragment()
            {
                DataContext = ChooserViewModel.SendReportSummary
            };
            smapListMenuFragment.Show(Activity.SupportFragmentManager, "reportsDialogFragment");
        }
    }
}
