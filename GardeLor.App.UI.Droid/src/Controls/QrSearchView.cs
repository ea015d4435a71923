/*
 * Builds a search box from the search_qr layout in which the clear button and the QR button take
 * turns. While the query has non-blank text the clear button shows and the QR button is gone;
 * otherwise the reverse. Typing, setting Query and tapping clear all change the text, which
 * reaches SetClearButtonVisibility through the nested TextWatcher. The nested OnClickListener
 * forwards clear-button taps to OnCloseClicked. All constructors end in the four-argument one.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Color = Android.Graphics.Color;

namespace GardeLor.App.UI.Droid.Controls
{
    public sealed class QrSearchView : LinearLayout, IMvxDataConsumer
    {
        private readonly TextView queryTextView;
        private readonly ImageView clearButton;
        private readonly ImageView qrButton;

        public QrSearchView(Context context)
            : this(context, null)
        {
        }

        public QrSearchView(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public QrSearchView(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs, defStyleAttr, 0)
        {
        }

        public QrSearchView(Context context, IAttributeSet attrs=null, int defStyleAttr=0, int defStyleRes=0)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            LayoutInflater.FromContext(context)?.Inflate(Resource.Layout.search_qr, this, true);
            // A layout missing any of the three expected views fails construction with an
            // exception instead of leaving a null field.
            queryTextView = FindViewById<TextView>(Resource.Id.search_src_text) ?? throw new Exception("Could not find queryTextView");
            clearButton = FindViewById<ImageView>(Resource.Id.search_close_btn) ?? throw new Exception("Could not find SearchButton");
            qrButton = FindViewById<ImageView>(Resource.Id.qrButton) ?? throw new Exception("Could not find qrButton");

            var headerTextColor = new Color(ContextCompat.GetColor(Context, Resource.Color.header_text_color));
            var clearIcon = Resources?.GetString(Resource.String.icon_close) ?? throw new Exception("Could not find clearIcon");
            var iconString = clearIcon;
            // The clear icon is the close glyph string, rendered by IconicFontDrawable at single
            // text size, tinted with the header text colour and sized from a dimension resource.
            var clearButtonDrawable = new IconicFontDrawable(Context, iconString.ToCharArray(), false);
            clearButtonDrawable.SetIconColor(headerTextColor);
            clearButtonDrawable.SetSizeResource(Resource.Dimension.fieldlist_menu_icon_size);
            clearButton.SetImageDrawable(clearButtonDrawable);
            clearButton.SetOnClickListener(new OnClickListener(this));
            queryTextView.AddTextChangedListener(new TextWatcher(this));

            var placeHolderText = Resources.GetString(Resource.String.search_selection_hint);
            if (!TextUtils.IsEmpty(placeHolderText))
                queryTextView.Hint = placeHolderText;
            // Runs once so the initial button state matches any text the layout already holds.
            SetClearButtonVisibility();
        }

        public object DataContext { get; set; }

        private void OnCloseClicked()
        {
            // Clearing fires the TextWatcher, which hides the clear button and shows the QR button
            // again. Focus returns to the field for new input.
            queryTextView.Text = string.Empty;
            queryTextView.RequestFocus();
        }

        public string Query
        {
            get => queryTextView.Text;
            set
            {
                // Setting the text already present is skipped, so writing back the same value does
                // not fire the TextWatcher again.
                if (queryTextView.Text == value)
                    return;
                queryTextView.Text = value;
                SetClearButtonVisibility();
            }
        }

        private void OnTextChanged()
        {
            SetClearButtonVisibility();
        }

        private void SetClearButtonVisibility()
        {
            // Whitespace-only text counts as empty. The drawable gets the enabled or the empty
            // state set to match the button's visibility.
            if (!string.IsNullOrWhiteSpace(queryTextView.Text))
            {
                clearButton.Visibility = ViewStates.Visible;
                clearButton.Drawable?.SetState(Android.Views.View.EnabledStateSet.ToArray());
                qrButton.Visibility = ViewStates.Gone;
            }
            else
            {
                clearButton.Visibility = ViewStates.Gone;
                clearButton.Drawable?.SetState(Android.Views.View.EmptyStateSet.ToArray());
                qrButton.Visibility = ViewStates.Visible;
            }
        }

        public class OnClickListener : Java.Lang.Object, IOnClickListener
        {
            private readonly QrSearchView qrSearchView;

            public OnClickListener(QrSearchView qrSearchView)
            {
                this.qrSearchView = qrSearchView;
            }

            public void OnClick(View v)
            {
                // Only the clear button is handled; a click from any other view is ignored.
                if (v == qrSearchView.clearButton)
                    qrSearchView.OnCloseClicked();
            }
        }

        public class TextWatcher : Java.Lang.Object, ITextWatcher
        {
            private readonly QrSearchView qrSearchView;

            public TextWatcher(QrSearchView qrSearchView)
            {
                this.qrSearchView = qrSearchView;
            }

            public void AfterTextChanged(IEditable s)
            {
            }

            public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
            {
            }

            /// <summary>
            /// Only this callback is used; the before and after hooks are empty.
            /// </summary>
            public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
            {
                qrSearchView.OnTextChanged();
            }
        }
    }
}
