/*
 * Declares one hook, OnInflated, which receives the MvvmCross Android binding context.
 */
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace GardeLor.App.UI.Droid.Helper;

public interface IDoAfterInflation
{
    void OnInflated(IMvxAndroidBindingContext mvxViewModel);
}
