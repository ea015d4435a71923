/*
 * A TextView that draws a glyph string as a leading icon through IconicFontDrawable. The icon is
 * tinted one colour while pressed and another otherwise. The constructor reads colours, sizes,
 * spacing and flags from styled attributes and sets BeforeIcon last, because the icon drawable is
 * built only when the icon text is non-empty. Each setter for the icon text or a colour rebuilds
 * the state-list drawable. The size setters only store values that take effect on the next
 * rebuild.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using AndroidX.Core.Content;
using Color = Android.Graphics.Color;

namespace GardeLor.App.UI.Droid.Controls
{
    /// <summary>
    /// Registers the Java class name, so layouts can refer to the control by this name in XML.
    /// </summary>
    [Android.Runtime.Register("gardelor.app.ui.droid.controls.ImageTextView")]
    public sealed class ImageTextView : TextView
    {
        private string beforeIcon;
        private int beforeIconHeight;
        private int beforeIconWidth;
        private Color imagePressedColor;
        private Color imageDefaultColor;

        private readonly bool additionalPadding;
        private readonly bool doubleIconSize;

        public ImageTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            TypedArray a = null;
            try
            {
                a = context.ObtainStyledAttributes(attrs, Resource.Styleable.ImageTextView);
                // Setting the colours here calls GenerateImageWithStates, but BeforeIcon is still
                // null at this point, so the left drawable stays empty.
                ImageDefaultColor = a.GetColor(Resource.Styleable.ImageTextView_textImageDefaultColor, ContextCompat.GetColor(Context,Resource.Color.default_icon_color));
                ImagePressedColor = a.GetColor(Resource.Styleable.ImageTextView_textImagePressedColor, ContextCompat.GetColor(Context, Resource.Color.accent_color));
                BeforeIconHeight = a.GetDimensionPixelSize(Resource.Styleable.ImageTextView_textImageHeight, 0);
                BeforeIconWidth = a.GetDimensionPixelSize(Resource.Styleable.ImageTextView_textImageWidth, 0);
                BeforeIconSpacing = a.GetDimensionPixelSize(Resource.Styleable.ImageTextView_textImagePadding, Resources?.GetDimensionPixelSize(Resource.Dimension.after_icon_padding) ?? 12);
                // Both flags default to true when the attribute is absent.
                additionalPadding = a.GetBoolean(Resource.Styleable.ImageTextView_additionalPadding, true);
                doubleIconSize = a.GetBoolean(Resource.Styleable.ImageTextView_doubleIconSize, true);
                // Set after BeforeIconSpacing and the sizes, because its setter reads them to
                // build the drawable.
                BeforeIcon = a.GetString(Resource.Styleable.ImageTextView_textImage);
            }
            finally
            {
                a?.Recycle();
            }

        }

        public int BeforeIconSpacing { get; set; }

        public string BeforeIcon
        {
            get => beforeIcon;
            set
            {
                beforeIcon = value;
                // A null or empty icon removes the drawable and its padding.
                if (string.IsNullOrEmpty(value))
                {
                    CompoundDrawablePadding = 0;
                    SetCompoundDrawablesWithIntrinsicBounds(null, null, null, null);
                    return;
                }

                CompoundDrawablePadding = BeforeIconSpacing;
                if (additionalPadding)
                {
                    // The top padding becomes after_icon_padding plus
                    // abc_button_padding_horizontal_material. If Resources is null, the current
                    // top and right padding are kept.
                    SetPadding(PaddingLeft, (Resources?.GetDimensionPixelSize(Resource.Dimension.after_icon_padding) + Resources?.GetDimensionPixelSize(Resource.Dimension.abc_button_padding_horizontal_material)) ?? PaddingTop, Resources?.GetDimensionPixelSize(Resource.Dimension.text_right_padding) ?? PaddingRight, PaddingBottom);
                }
                GenerateImageWithStates();
            }
        }

        private void GenerateImageWithStates()
        {
            SetCompoundDrawablesWithIntrinsicBounds(GenerateDrawableStates(), null, null, null);
        }

        public int BeforeIconHeight
        {
            get => beforeIconHeight;
            set
            {
                // A value of 0, the attribute's default, is replaced by the after_icon_width
                // dimension, or by 16 when Resources is null.
                if (value == 0)
                {
                    beforeIconHeight = Resources?.GetDimensionPixelSize(Resource.Dimension.after_icon_width) ?? 16;
                    return;
                }

                beforeIconHeight = value;
            }
        }
        public int BeforeIconWidth
        {
            get => beforeIconWidth;
            set
            {
                if (value == 0)
                {
                    // A value of 0 is replaced by list_item_icon_width, or by 32 when Resources is
                    // null.
                    beforeIconWidth = Resources?.GetDimensionPixelSize(Resource.Dimension.list_item_icon_width) ?? 32;
                    return;
                }

                beforeIconWidth = value;
            }
        }
        public Color ImagePressedColor
        {
            get => imagePressedColor;
            set
            {
                imagePressedColor = value;
                GenerateImageWithStates();
            }
        }

        public Color ImageDefaultColor
        {
            get => imageDefaultColor;
            set
            {
                imageDefaultColor = value;
                GenerateImageWithStates();
            }
        }

        /// <summary>
        /// Builds a drawable with two entries, pressed and not pressed, each tinted with its own
        /// colour.
        /// </summary>
        private StateListDrawable GenerateDrawableStates()
        {
            if (BeforeIcon == null)
            {
                return null;
            }

            var states = new StateListDrawable();
            states.AddState(new[] { Android.Resource.Attribute.StatePressed }, RenderDrawable(ImagePressedColor));
            states.AddState(new[] { -Android.Resource.Attribute.StatePressed }, RenderDrawable(ImageDefaultColor));
            return states;
        }

        private IconicFontDrawable RenderDrawable(Color color)
        {
            if (BeforeIcon == null || string.IsNullOrEmpty(BeforeIcon))
            {
                return null;
            }

            var drawable = new IconicFontDrawable(Context, BeforeIcon.ToCharArray(), doubleIconSize);
            drawable.SetIconColor(color);
            // The icon is drawn at 1.3 times the stored size. For example, a width of 32 gives 41
            // pixels, because 41.6 is cut to 41.
            drawable.SetSizePx((int)(BeforeIconWidth * 1.3), (int)(BeforeIconHeight*1.3));
            return drawable;
        }
    }
}
