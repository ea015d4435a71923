/*
 * Declares a lookup that returns an Android Typeface for a given context and name.
 */
using Android.Content;
using Android.Graphics;

namespace GardeLor.App.UI.Droid.Services;

public interface IFontService
{
    Typeface Get(Context c, string name);
}
