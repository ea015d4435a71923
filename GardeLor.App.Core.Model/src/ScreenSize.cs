/*
 * Immutable screen dimensions with an optional diagonal. The constructor takes height before
 * width, so argument order matters.
 */
namespace GardeLor.App.Core.Model
{
    public class ScreenSize
    {
        public ScreenSize(double height, double width, double? diagonal)
        {
            Height = height;
            Width = width;
            Diagonal = diagonal;
        }

        public double Width { get; }
        public double Height { get; }
        public double? Diagonal { get; }
    }
}
