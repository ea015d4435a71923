/*
 * A dialog fragment that shows the bound section headings layout for a SmapPresenterViewModel. It
 * listens for the view model's scroll-to-section request and closes itself on the first one. The
 * handler added in OnCreateDialog is removed either by that request or in OnDestroyView.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using GardeLor.App.Core.Runtime.ViewModel;

namespace GardeLor.App.UI.Droid.Views
{
    public class SectionHeadingsDialogFragment : MvxDialogFragment
    {
        /// <summary>
        /// Null when the view model is another type; then no handler is attached.
        /// </summary>
        public SmapPresenterViewModel? PresenterViewModel => ViewModel as SmapPresenterViewModel;

        public override Dialog? OnCreateDialog(Bundle? savedInstanceState)
        {
            // The binding context must exist before BindingInflate can bind the layout.
            this.EnsureBindingContextIsSet();
            var view = this.BindingInflate(Resource.Layout.SectionHeadingsDialogFragment, null);
            var builder = new AlertDialog.Builder(Activity);
            builder.SetView(view);

            if (PresenterViewModel != null)
            {
                PresenterViewModel.RequestScrollToSection += VmOnRequestScrollToSection;
            }
            
            return builder.Create();
        }

        public override void OnDestroyView()
        {
            if (PresenterViewModel != null)
            {
                PresenterViewModel.RequestScrollToSection -= VmOnRequestScrollToSection;
            }

            base.OnDestroyView();
        }

        /// <summary>
        /// Unsubscribes before dismissing, so the removal in OnDestroyView finds nothing left.
        /// </summary>
        private void VmOnRequestScrollToSection(object? sender, SmapPresenterViewModel.RequestScrollToSectionEventArgs requestScrollToSectionEventArgs)
        {
            if (PresenterViewModel != null)
            {
                PresenterViewModel.RequestScrollToSection -= VmOnRequestScrollToSection;
            }

            Dismiss();
        }
    }
}
