/*
 * Shows a font glyph as an image, sized and coloured from the IconicFontImageView styled
 * attributes, with a separate colour while disabled. The constructor reads size and colour through
 * the property setters, which substitute defaults for zero values. It then writes the icon field
 * directly and renders once, so a view without an icon attribute still gets a drawable built from
 * an empty string. RenderDrawable builds a fresh IconicFontDrawable each time. Icon and Enabled
 * call it, while size and colour changes wait for the next render.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AndroidX.Core.Content;
using Java.Lang;
using Object = Java.Lang.Object;

namespace GardeLor.App.UI.Droid.Controls
{
    public sealed class IconicFontImageView : ImageView
    {
        private string icon;
        private int iconHeight;
        private int iconWidth;
        private Color iconColor;

        private readonly Color disabledIconColor;

        public IconicFontImageView(Context context, IAttributeSet attrs) : base(context, attrs)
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
                // default colour, which also becomes the normal colour.
                if(disabledColors != null)
                {
                    disabledIconColor = new Color(disabledColors.GetColorForState(new[] { -global::Android.Resource.Attribute.StateEnabled }, new Color(disabledColors.DefaultColor)));
                    IconColor = new Color(disabledColors.DefaultColor);
                }

                string iconTxt = attributes.GetString(
                    Resource.Styleable.IconicFontImageView_icon);
                // An absent icon attribute is stored as an empty string because RenderDrawable
                // calls Icon.ToCharArray with no null check.
                icon = iconTxt ?? string.Empty;
                SetImageDrawable(RenderDrawable());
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
                // Re-renders only on an actual change, switching between the normal and the
                // disabled colour.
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
                // Zero means unset and is replaced by a dimension resource, or by 40 pixels when
                // Resources is null.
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
                // A colour equal to 0, as returned for a missing attribute, is replaced by the
                // prime colour resource.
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
                // Unlike the constructor, the setter does not replace null. It renders on every
                // assignment, even when the text is unchanged.
                icon = value;
                SetImageDrawable(RenderDrawable());
            }
        }

        public IconicFontDrawable RenderDrawable()
        {
            var drawable = new IconicFontDrawable(Context, Icon.ToCharArray());
            // Enabled selects between the normal colour and the disabled colour read from the
            // colour state list.
            drawable.SetIconColor(Enabled ? IconColor : disabledIconColor);
            drawable.SetSizePx(IconWidth, IconHeight);
            return drawable;
        }
    }
}
