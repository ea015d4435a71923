/*
 * Computes target dimensions that keep the aspect ratio while making the longer side equal
 * maxPixelDimension. The factor can exceed 1, so small pictures come out enlarged.
 */
using System;

namespace GardeLor.App.Core.Services.NativeDeviceServices
{
    public static class PictureDimensionHelper
    {
        public static void TargetWidthAndHeight(int maxPixelDimension,
                                                int currentWidth,
                                                int currentHeight,
                                                out int targetWidth,
                                                out int targetHeight)
        {
            // Square pictures use the height branch. For example, 4000x3000 with a maximum of 1024
            // gives a factor of 0.256, which rounds to 1024x768.
            var resizeFactor = currentWidth > currentHeight
                ? maxPixelDimension / (double) currentWidth
                : maxPixelDimension / (double) currentHeight;

            targetWidth = (int) Math.Round(resizeFactor * currentWidth);
            targetHeight = (int) Math.Round(resizeFactor * currentHeight);
        }
    }
}
