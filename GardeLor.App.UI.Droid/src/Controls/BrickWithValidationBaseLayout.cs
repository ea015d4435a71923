/*
 * A RelativeLayout that inflates an item template into itself and arranges the other children into
 * a validated field. Content sits below border_divider and to the right of content_divider, with
 * the error text and bottom divider below it. The constructor reads spacing attributes and defers
 * the layout setup through DelayBind. SetupLayout then inflates the template, gives every
 * non-fixed child shared layout parameters and anchors the fixed dividers and error text to the
 * last child. The data context is passed to the binding context only while the view is attached;
 * while detached it is held in _cachedDataContext.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace GardeLor.App.UI.Droid.Controls
{
    public sealed class BrickWithValidationBaseLayout : RelativeLayout, IMvxBindingContextOwner
    {
        private View content;
        private readonly IMvxAndroidBindingContext androidBindingContext;
        private object _cachedDataContext;
        private bool _isAttachedToWindow;

        /// <summary>
        /// Reads the MvvmCross template id from the XML attributes, then goes on to the main
        /// constructor.
        /// </summary>
        public BrickWithValidationBaseLayout(Context context, IAttributeSet attrs)
                : this(
                        MvvmCross.Platforms.Android.Binding.Views.MvxAttributeHelpers.ReadTemplateId(context, attrs), context, attrs)
        {
        }

        public BrickWithValidationBaseLayout(int templateId, Context context, IAttributeSet attrs)
                : base(context, attrs)
        {
            var a = context.ObtainStyledAttributes(attrs, Resource.Styleable.BrickWithValidationBaseLayout);

            int errorContentSpacing;
            int contentBottomSpacing;
            // These fallbacks are used only when Resources is null. They are themselves the
            // defaults for the two styled attributes read below.
            int defaultOtherSpacing = Resources?.GetDimensionPixelSize(Resource.Dimension.text_bottom_padding) ?? 12;
            int defaultContentSpacing = Resources?.GetDimensionPixelSize(Resource.Dimension.list_divider_height) ?? 16;

            try
            {
                errorContentSpacing = a.GetDimensionPixelSize(Resource.Styleable.BrickWithValidationBaseLayout_contentErrorSpacing, defaultOtherSpacing);
                contentBottomSpacing = a.GetDimensionPixelSize(Resource.Styleable.BrickWithValidationBaseLayout_contentBottomSpacing, defaultContentSpacing);
            }
            finally
            {
                // The TypedArray is recycled even if reading an attribute throws.
                a.Recycle();
            }

            androidBindingContext = new MvxAndroidBindingContext(context, MvxAndroidBindingContextHelpers.Current().LayoutInflaterHolder, null);

            // The layout is built in a delayed binding action and not straight away in the
            // constructor.
            this.DelayBind(() =>
            {
                this.SetupLayout(templateId, errorContentSpacing, contentBottomSpacing);
            });
        }

        public bool ShowsErrorText { get; set; }

        private void SetupLayout(int templateId, int errorContentSpacing, int contentBottomSpacing)
        {
            // Guards against building twice and against a missing template, where templateId is 0.
            if (content != null || templateId == 0)
            {
                return;
            }

            MvxLogExtensions.Trace(Mvx.IoCProvider.Resolve<IMvxLog>(), "DataContext is {0}", DataContext.ToString());
            // The template is inflated with attachToRoot false and added by hand, so its layout
            // parameters come from this RelativeLayout.
            content = androidBindingContext.BindingInflate(templateId, this, false);
            AddView(content);

            var marginLayoutParams = (MarginLayoutParams)content.LayoutParameters;
            if (marginLayoutParams != null)
            {
                int side = Resources?.GetDimensionPixelSize(Resource.Dimension.list_item_padding) ?? 16;
                // Only the left margin is replaced, by list_item_padding. The other margins come
                // from the template.
                marginLayoutParams.SetMargins(side, marginLayoutParams.TopMargin, marginLayoutParams.RightMargin, marginLayoutParams.BottomMargin);
            }

            View lastChild = SetLayoutParamsForChildren();
            // With no content child there is nothing to anchor the dividers and error text to, so
            // the setup stops here.
            if (lastChild == null)
            {
                return;
            }

            if (FindViewById<View>(Resource.Id.content_divider)?.LayoutParameters is RelativeLayout.LayoutParams contentDividerLayoutParams)
            {
                // Stretches the content divider down to the bottom of the last content child.
                contentDividerLayoutParams.AddRule(LayoutRules.AlignBottom, lastChild.Id);
            }

            var errorText = FindViewById<TextView>(Resource.Id.error_text_view);
            // Only the top padding of the error text changes, to the contentErrorSpacing value.
            errorText?.SetPadding(errorText.PaddingLeft, errorContentSpacing, errorText.PaddingRight, errorText.PaddingBottom);

            if (errorText?.LayoutParameters is RelativeLayout.LayoutParams errorTextParams)
            {
                errorTextParams.AddRule(LayoutRules.Below, lastChild.Id);
            }

            if (FindViewById<View>(Resource.Id.bottom_base_divider)?.LayoutParameters is RelativeLayout.LayoutParams bottomBaseDividerParams)
            {
                bottomBaseDividerParams.Height = contentBottomSpacing;
                // The bottom divider's height works as the gap below the content, set by
                // contentBottomSpacing.
                bottomBaseDividerParams.AddRule(LayoutRules.Below, lastChild.Id);
            }

            this.Invalidate();
        }

        /// <summary>
        /// Gives every child except the fixed ones a single shared LayoutParams instance, placed
        /// below border_divider and to the right of content_divider. It returns the last such
        /// child. Because the instance is shared, each child's margins overwrite those copied
        /// before, so all these children end up with the margins of the last child that had
        /// MarginLayoutParams.
        /// </summary>
        private View SetLayoutParamsForChildren()
        {
            var lastChildLayoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            lastChildLayoutParams.AddRule(LayoutRules.Below, Resource.Id.border_divider);
            lastChildLayoutParams.AddRule(LayoutRules.RightOf, Resource.Id.content_divider);

            View lastChild = null;
            for (int i = 0; i < ChildCount; i++)
            {
                View view = GetChildAt(i);

                // Children are skipped by id: border_divider, bottom_base_divider, and any id in
                // the numeric range from content_divider to error_text_view.
                if (view?.Id is int id && (id == Resource.Id.border_divider
                        || (id >= Resource.Id.content_divider && id <= Resource.Id.error_text_view)
                        || id == Resource.Id.bottom_base_divider))
                {
                    continue;
                }

                lastChild = view;

                if (view?.LayoutParameters is ViewGroup.MarginLayoutParams viewMarginLayoutParams)
                {
                    lastChildLayoutParams.MarginEnd = viewMarginLayoutParams.MarginEnd;
                    lastChildLayoutParams.MarginStart = viewMarginLayoutParams.MarginStart;
                    lastChildLayoutParams.LeftMargin = viewMarginLayoutParams.LeftMargin;
                    lastChildLayoutParams.RightMargin = viewMarginLayoutParams.RightMargin;
                    lastChildLayoutParams.BottomMargin = viewMarginLayoutParams.BottomMargin;
                    lastChildLayoutParams.TopMargin = viewMarginLayoutParams.TopMargin;
                }

                if (view != null)
                {
                    view.LayoutParameters = lastChildLayoutParams;
                }
            }

            return lastChild;
        }

        public object DataContext
        {
            get
            {
                return this.androidBindingContext.DataContext;
            }
            set
            {
                // Before the view is attached, a new value is only cached. It is applied in
                // OnAttachedToWindow.
                if (_isAttachedToWindow)
                {
                    this.androidBindingContext.DataContext = value;
                }
                else
                {
                    // store any new context and then clear the property
                    _cachedDataContext = value;

                    // do not allow non null setting before attaching
                    if (this.androidBindingContext.DataContext != null)
                    {
                        this.androidBindingContext.DataContext = null;
                    }
                }
            }
        }

        public IMvxBindingContext BindingContext
        {
            get
            {
                return androidBindingContext;
            }
            // The binding context is fixed at construction, so assigning one throws.
            set => throw new NotImplementedException("BindingContext is readonly in the list item");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Bindings are cleared only on explicit disposal, not during finalization.
                this.ClearAllBindings();
            }
            base.Dispose(disposing);
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            _isAttachedToWindow = true;
            // A null cached context is not applied, so a context that was cleared while detached
            // is not pushed again.
            if (_cachedDataContext != null)
                DataContext = _cachedDataContext;
        }

        protected override void OnDetachedFromWindow()
        {
            // The current context is saved before detaching, so it is restored when the view is
            // attached again.
            _cachedDataContext = DataContext;
            base.OnDetachedFromWindow();
            _isAttachedToWindow = false;
        }
    }
}
