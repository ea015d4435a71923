/*
 * Converts colors both ways between System.Drawing and Android.Graphics, copying the red, green,
 * blue and alpha channels unchanged.
 */
namespace GardeLor.App.UI.Droid.Extensions
{
    public static class ColorExtensions
    {
        public static Android.Graphics.Color ToNative(this System.Drawing.Color This)
        {
            return new Android.Graphics.Color(This.R, This.G, This.B, This.A);
        }

        public static System.Drawing.Color FromNative(this Android.Graphics.Color This)
        {
            return System.Drawing.Color.FromArgb(This.A, This.R, This.G, This.B);
        }
    }
}
