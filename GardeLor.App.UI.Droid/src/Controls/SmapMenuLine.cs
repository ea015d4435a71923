/*
 * Renders a menu row from the smap_menu_line layout with a label, an active marker and a count
 * badge. Its enabled and active state live in the child views themselves: the label's Enabled flag
 * and the marker's visibility. Every change to either calls SetBackground, which picks one of
 * three prepared drawables for the inner line. Label text and badge colour come from the
 * SmapMenuLine styled attributes.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Widget;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using AndroidX.Core.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Runtime;
using AndroidX.AppCompat.Widget;
using Color = Android.Graphics.Color;

namespace GardeLor.App.UI.Droid.Controls
{
    public sealed class SmapMenuLine : LinearLayout, IMvxDataConsumer
    {
        private readonly View activeMarker;
        private readonly TextView staticText;
        private readonly TextView dataCount;
        private readonly Drawable backgroundDrawable;
        private readonly Drawable activeBackgroundDrawable;
        private readonly ColorDrawable inactiveBackgroundDrawable;
        private readonly LinearLayout line;

        public SmapMenuLine(Context context)
            : this(context, null)
        {
        }

        public SmapMenuLine(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public SmapMenuLine(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs, defStyleAttr, 0)
        {
        }

        public SmapMenuLine(Context context, IAttributeSet attrs=null, int defStyleAttr=0, int defStyleRes=0)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            LayoutInflater.FromContext(context)?.Inflate(Resource.Layout.smap_menu_line, this, true);
            staticText = FindViewById<TextView>(Resource.Id.text) ?? throw new Exception("Could not find staticText");
            activeMarker = FindViewById(Resource.Id.markActive) ?? throw new Exception("Could not find activeMarker");
            dataCount = FindViewById<TextView>(Resource.Id.dataCount) ?? throw new Exception("Could not find dataCount");
            // A missing view fails construction with an exception.
            line= FindViewById<LinearLayout>(Resource.Id.line)  ?? throw new Exception("Could not find line");

            var thisColor = new Color(ContextCompat.GetColor(Context, Resource.Color.color_smapline_background_active));
            var disabledColor = new Color(ContextCompat.GetColor(Context, Resource.Color.color_smapline_background_disabled));
            backgroundDrawable = ContextCompat.GetDrawable(Context, Resource.Drawable.detail_background);
            activeBackgroundDrawable = new ColorDrawable(thisColor);
            inactiveBackgroundDrawable = new ColorDrawable(disabledColor);

            TypedArray styledAttributes = null;
            try
            {
                styledAttributes = context.ObtainStyledAttributes(attrs, Resource.Styleable.SmapMenuLine);
                Text = styledAttributes.GetString(Resource.Styleable.SmapMenuLine_text);
                // The badge colour defaults to the label's default text colour, or black when the
                // label has none.
                dataCount.SetTextColor(styledAttributes.GetColor(Resource.Styleable.SmapMenuLine_dataCountColor, staticText.TextColors?.DefaultColor ?? (int)Color.Black));
            }
            finally
            {
                styledAttributes?.Recycle();
            }

            // Applied once here so the line's background matches the initial enabled and active
            // state of the inflated views.
            SetBackground();
        }

        public object DataContext { get; set; }

        public string Text
        {
            get => staticText.Text;
            set => staticText.Text = value;
        }

        /// <summary>
        /// Reflects only the label's Enabled state, not that of the whole row.
        /// </summary>
        public bool IsEnabled
        {
            get => staticText.Enabled;
            set
            {
                staticText.Enabled = value;
                SetBackground();
            }
        }        
        
        public bool IsActive
        {
            get => activeMarker.Visibility == ViewStates.Visible;
            set
            {
                // Invisible rather than Gone keeps the marker's space, so the text does not shift
                // when the active row changes.
                activeMarker.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
                SetBackground();
            }
        }

        private void SetBackground()
        {
            // Disabled wins over active: a disabled line gets the disabled colour. An enabled line
            // gets the active colour, or the detail_background drawable when it is not active.
            if (!IsEnabled)
                line.Background = inactiveBackgroundDrawable;
            else
            {
                line.Background = IsActive ? activeBackgroundDrawable : backgroundDrawable;
            }
        }


        public int DataCount
        {
            // Reads back the number the setter wrote; empty text counts as 0.
            get => string.IsNullOrEmpty(dataCount.Text) ? 0 : Convert.ToInt32(dataCount.Text);
            set
            {
                dataCount.Text = value.ToString();
                // A count of 0 hides the badge entirely.
                dataCount.Visibility = value == 0 ? ViewStates.Gone : ViewStates.Visible;
            }
        }
    }
}
