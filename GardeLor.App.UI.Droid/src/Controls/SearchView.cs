/*
 * Search box control inflated from view_search: a query TextView and a clear button drawn with an
 * icon font. Each text change raises AfterQueryChanged and shows the clear button only when the
 * text has non-whitespace characters. The clear button empties the text and refocuses the field.
 * The click listener and text watcher are nested Java objects that call back into this view.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Java.Lang;
using MvvmCross.Base;
using Exception = System.Exception;
using Object = Java.Lang.Object;
using String = System.String;

namespace GardeLor.App.UI.Droid.Controls
{
    public sealed class SearchView : LinearLayout, IMvxDataConsumer
    {
        readonly TextView queryTextView;
        readonly ImageView clearButton;

        public event EventHandler AfterQueryChanged;

        public SearchView(Context context) : this(context, null) { }

        public SearchView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public SearchView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }

        public SearchView(Context context, IAttributeSet attrs = null, int defStyleAttr = 0, int defStyleRes = 0) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            // Attached to this layout, so the children of view_search become its children and the
            // lookups below can find them.
            LayoutInflater.FromContext(context)?.Inflate(Resource.Layout.view_search, this, true);

            // Missing children fail in the constructor rather than on first use.
            queryTextView = FindViewById<TextView>(Resource.Id.query) ?? throw new Exception("Could not find queryTextView");
            clearButton = FindViewById<ImageView>(Resource.Id.query_close) ?? throw new Exception("Could not find clearButton");

            // Set clear search button
            var color = new Color(ContextCompat.GetColor(Context, Resource.Color.icon_close));
            if (Resources?.GetString(Resource.String.search_clearQuery) is not { } clearIconString) { throw new Exception("Could not find clearIconString"); }

            // Each character of the search_clearQuery string is passed to IconicFontDrawable as
            // the icon glyph data, tinted with icon_close.
            var iconData = clearIconString!.ToCharArray();
            var iconicFontDrawable = new IconicFontDrawable(Context, iconData, false);
            iconicFontDrawable.SetIconColor(color);
            iconicFontDrawable.SetSizeResource(Resource.Dimension.text_size_14);
            clearButton.SetImageDrawable(iconicFontDrawable);

            // Register event listeners
            clearButton.SetOnClickListener(new OnClickListener(this));
            // Every text change, including those from Query and OnCloseClicked, reaches
            // OnTextChanged through this watcher.
            queryTextView.AddTextChangedListener(new TextWatcher(this));

            // Load proxy ability.
            String hint = Resources.GetString(Resource.String.search_proxy_ability);
            // An empty resource keeps whatever hint the layout set.
            if (!TextUtils.IsEmpty(hint)) {queryTextView.Hint = hint;}
        }
        
        public object? DataContext { get; set; }
        
        /// <summary>
        /// Emptying the text runs OnTextChanged, which hides the clear button and raises
        /// AfterQueryChanged.
        /// </summary>
        void OnCloseClicked()
        {
            // Clear the query
            queryTextView.Text = String.Empty;
            // Take focus for the search input
            queryTextView.RequestFocus();
        }
        
        public String Query
        {
            get => queryTextView.Text;
            set 
            {
                // Replaces the searched text with value.
                String oldQuery = queryTextView.Text;
                queryTextView.Text = value;
                // The watcher has already raised AfterQueryChanged during the assignment; this
                // raises it once more when the text differs from before.
                if (oldQuery != value) {AfterQueryChanged?.Invoke(this, EventArgs.Empty);}
            }
        }

        public class OnClickListener : Object, IOnClickListener
        {
            readonly SearchView searchView;

            public OnClickListener(SearchView searchView)
            {
                this.searchView = searchView;
            }

            public void OnClick(View v)
            {
                // Reacts only to clicks on this view's own clear button.
                if (v == searchView.clearButton)
                {
                    searchView.OnCloseClicked();
                }
            }
        }
        
        void OnTextChanged()
        {
            // Whitespace-only text counts as empty, so the clear button hides.
            bool hasText = !string.IsNullOrWhiteSpace(queryTextView.Text);
            
            AfterQueryChanged?.Invoke(this, EventArgs.Empty);
            
            // Update IconicFontDrawable state
            if (hasText)
            {
                clearButton.Visibility = ViewStates.Visible;
                // The drawable gets the enabled state set when there is text and the empty set
                // when there is none, so it can draw differently.
                clearButton.Drawable?.SetState(EnabledStateSet.ToArray());
            }
            else
            {
                clearButton.Visibility = ViewStates.Gone;
                clearButton.Drawable?.SetState(EmptyStateSet.ToArray());
            }
        }

        public class TextWatcher : Object, ITextWatcher
        {
            readonly SearchView searchView;

            public TextWatcher(SearchView searchView)
            {
                this.searchView = searchView;
            }

            /// <summary>
            /// Only OnTextChanged is used; the before and after callbacks do nothing.
            /// </summary>
            public void AfterTextChanged(IEditable s) {}

            public void BeforeTextChanged(ICharSequence s, int start, int count, int after) {}

            public void OnTextChanged(ICharSequence? s, int start, int before, int count)
            {
                searchView.OnTextChanged();
            }
        }
    }
}
