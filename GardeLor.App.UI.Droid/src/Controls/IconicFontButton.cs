/*
 * Draws a font glyph as the image of a button, sized and coloured from the IconicFontImageView
 * styled attributes, with a separate colour while disabled. The constructor reads height, width
 * and colour first and the icon text last, because setting Icon is what renders the drawable, and
 * the render must use the values already read. RenderDrawable builds a new IconicFontDrawable from
 * the current icon, size and colour. Icon and Enabled call it again, while the size and colour
 * setters only store values that take effect at the next render.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AndroidX.Core.Content;

namespace GardeLor.App.UI.Droid.Controls
{
    public sealed class IconicFontButton : ImageButton
    {
        private string icon;
        private int iconHeight;
        private int iconWidth;
        private Color iconColor;

        private readonly Color disabledIconColor;

        public IconicFontButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            TypedArray attributes = null;

            try
            {
                attributes = context.ObtainStyledAttributes(attrs, Resource.Styleable.IconicFontImageView);

                IconHeight = attributes.GetDimensionPixelSize(
                    Resource.Styleable.IconicFontImageView_icon_height,
                    0);
                IconWidth = attributes.GetDimensionPixelSize(
                    Resource.Styleable.IconicFontImageView_icon_width,
                    0);
                IconColor = attributes.GetColor(
                    Resource.Styleable.IconicFontImageView_icon_color,
                    0);

                var disabledColors = attributes.GetColorStateList(Resource.Styleable.IconicFontImageView_icon_color);
                // When the colour attribute yields a state list, the disabled colour is its entry
                // for enabled = false (the negated StateEnabled id), falling back to the list's
                // default colour. The normal colour then becomes that default.
                if (disabledColors != null)
                {
                    disabledIconColor = new Color(disabledColors.GetColorForState(new[] { -global::Android.Resource.Attribute.StateEnabled }, new Color(disabledColors.DefaultColor)));
                    IconColor = new Color(disabledColors.DefaultColor);
                }

                Icon = attributes.GetString(
                    Resource.Styleable.IconicFontImageView_icon);
            }
            finally
            {
                attributes?.Recycle();
            }
        }

        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                // Re-renders only on an actual change, switching the glyph between the normal and
                // the disabled colour.
                if (base.Enabled == value) return;

                base.Enabled = value;
                SetImageDrawable(RenderDrawable());
            }
        }

        public int IconHeight
        {
            get => iconHeight;
            set
            {
                // A size of 0, which is what the attribute read returns when unset, is replaced by
                // a dimension resource, or by 40 pixels when Resources is null.
                if (value == 0)
                {
                    iconHeight = Resources?.GetDimensionPixelSize(Resource.Dimension.loginButtonContainerHeight) ?? 40;
                    return;
                }

                iconHeight = value;
            }
        }

        public int IconWidth
        {
            get => iconWidth;
            set
            {
                if (value == 0)
                {
                    iconWidth = Resources?.GetDimensionPixelSize(Resource.Dimension.loginButtonContainerWidth) ?? 40;
                    return;
                }

                iconWidth = value;
            }
        }

        public Color IconColor
        {
            get => iconColor;
            set
            {
                // A colour equal to 0, which GetColor returns for a missing attribute, is replaced
                // by the prime colour resource.
                if (value == 0)
                {
                    iconColor = new Color(ContextCompat.GetColor(Context, Resource.Color.prime));
                    return;
                }

                iconColor = value;
            }
        }

        public string Icon
        {
            get => icon;
            set
            {
                icon = value;

                // A null icon is stored but not rendered, so the button keeps its current
                // drawable.
                if (value == null) return;

                SetImageDrawable(RenderDrawable());
            }
        }

        public IconicFontDrawable RenderDrawable()
        {
            // A null icon becomes an empty character array.
            var drawable = new IconicFontDrawable(Context, Icon?.ToCharArray() ?? new char[0]);
            drawable.SetIconColor(Enabled ? IconColor : disabledIconColor);
            drawable.SetSizePx(IconWidth, IconHeight);
            return drawable;
        }
    }
}
