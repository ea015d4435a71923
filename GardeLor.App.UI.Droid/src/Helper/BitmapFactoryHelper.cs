/*
 * Picks a power-of-two decode sample factor that keeps both image sides at least as large as the
 * requested size.
 */
using Android.Graphics;

namespace GardeLor.App.UI.Droid.Helper
{
    public class BitmapFactoryHelper
    {
    public static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            int height = options.OutHeight;
            int width = options.OutWidth;
            if (height <= reqHeight && width <= reqWidth)
            {
                return 1;
            }

            var halfHeight = height / 2;
            var halfWidth = width / 2;

            var inSampleSize = 1;
            // Example: 4000x3000 scaled for 500x500 gives halves 2000x1500; the factor goes 1, 2,
            // 4 and stops when 1500/4=375 falls below 500.
            while (halfHeight / inSampleSize >= reqHeight && halfWidth / inSampleSize >= reqWidth)
            {
                inSampleSize *= 2;
            }

            return inSampleSize;
        }
    }
}
