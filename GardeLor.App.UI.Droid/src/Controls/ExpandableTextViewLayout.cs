/*
 * Collapsible text block: a LinearLayout finds a child TextView and a toggle view by id, caps the
 * text at a set number of lines, and animates its own height when the toggle, or by default the
 * text, is tapped. Setting Text flags a relayout. OnMeasure then measures the text with no cap,
 * shows the toggle only when the text has more lines than the cap, and records the collapsed
 * height. OnClick flips mCollapsed and starts ExpandCollapseAnimation, which resizes the layout
 * each frame. ExpandableTextViewAnimation restores the line cap and notifies the listener when the
 * animation ends.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Java.Lang;
using Boolean = Java.Lang.Boolean;
using Exception = System.Exception;
using IllegalStateException = Java.Lang.IllegalStateException;
using Object = Java.Lang.Object;
using Resource = GardeLor.App.UI.Droid.Resource;
using String = System.String;

namespace GardeLor.App.UI.Droid.Controls
{
    /// <summary>
    /// Exandable TextView, which displays a text with an ability to expand and collapse an area of a text.
    /// </summary>
    public class ExpandableTextViewLayout : LinearLayout, View.IOnClickListener
    {
        public const String TAG = "ExpandableTextViewLayout";
        
        // The expand/collapse indicator
        private const int EXPAND_INDICATOR_IMAGE_BUTTON = 0;
        private const int EXPAND_INDICATOR_TEXT_VIEW = 1;
        private const int DEFAULT_TOGGLE_TYPE = 0;

        // Maximum lines to display in a text view, when it is collapsed.
        private const int MAX_COLLAPSED_LINES = 8;

        // Default animation duration, when the text is expanding/collapsing.
        private const int DEFAULT_ANIM_DURATION = 300;

        // The default alpha, which must be between 0 and 1.
        private const float DEFAULT_ANIM_ALPHA_START = 0.7f;

        /// <summary>
        /// Toggle child found through mExpandCollapseToggleId; while it exists but is not visible,
        /// clicks do not toggle.
        /// </summary>
        private View mToggleView;

        // Toggle state of expandable text view.
        internal bool mCollapsed = true;

        // Toggle type indicator. Either Text or Image Button.
        private IExpandIndicatorController mExpandIndicatorController;

        // Toggle flag while toggle animation is running.
        internal bool mAnimating;

        /// <summary>
        /// Measured height of this layout with the text capped, recorded in OnMeasure; the collapse
        /// animation ends at this height.
        /// </summary>
        private int mCollapsedHeight;
        /// <summary>
        /// Full text height plus compound padding; the expand animation adds its difference from
        /// the current text height.
        /// </summary>
        private int mTextHeightWithMaxLines;
        internal TextView mTv;
        /// <summary>
        /// Set by ReinitializeLayout. OnMeasure runs the line-count check only while it is set and
        /// then clears it, so later measures keep the current toggle state.
        /// </summary>
        private bool mRelayout;
        internal int mMaxCollapsedLines;
        internal IOnExpandStateChangeListener mListener;
        /// <summary>
        /// Distance from the text's bottom to this layout's bottom in collapsed layout; the
        /// animation subtracts it from the layout height to get the text's max height.
        /// </summary>
        private int mMarginBetweenTxtAndBottom;
        private long mAnimationDuration;
        internal float mAnimAlphaStart;
        private int mExpandableTextId;
        private int mExpandCollapseToggleId;
        private bool mExpandToggleOnTextClick;
        /// <summary>
        /// Text assigned before the TextView was found; OnFinishInflate applies and clears it.
        /// </summary>
        private string bindLaterText;

        public ExpandableTextViewLayout(Context context, IAttributeSet attrs = null) : this(context, attrs, 0) { }

        public ExpandableTextViewLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            // Attributes fall back to the constants above; the TypedArray stays open until the
            // toggle controller has read its own attributes from it.
            TypedArray a = Context!.ObtainStyledAttributes(attrs, Resource.Styleable.ExpandableTextView);
            mMaxCollapsedLines = a.GetInt(
                    Resource.Styleable.ExpandableTextView_maxCollapsedLines,
                    MAX_COLLAPSED_LINES);
            mAnimationDuration = a.GetInt(
                    Resource.Styleable.ExpandableTextView_animDuration, DEFAULT_ANIM_DURATION);
            mAnimAlphaStart = a.GetFloat(
                    Resource.Styleable.ExpandableTextView_animAlphaStart, DEFAULT_ANIM_ALPHA_START);
            mExpandableTextId = a.GetResourceId(Resource.Styleable.ExpandableTextView_expandableTextView,
                Resource.Id.expand_text_view);
            mExpandCollapseToggleId = a.GetResourceId(Resource.Styleable.ExpandableTextView_expandToggleView,
                Resource.Id.expand_collapse);
            mExpandToggleOnTextClick =
                    a.GetBoolean(Resource.Styleable.ExpandableTextView_expandToggleOnTextClick, true);

            mExpandIndicatorController = SetupExpandToggleController(Context, a);
            a.Recycle();
            // Starts hidden; ReinitializeLayout shows it once non-empty text arrives.
            Visibility = ViewStates.Gone;
        }

        public void OnClick(View v)
        {
            View view = mToggleView;
            // A missing toggle passes this check; a toggle that exists but isn't visible, because
            // the text fits when collapsed, blocks toggling.
            if (view is { Visibility: not ViewStates.Visible }) { return; }

            mCollapsed = !mCollapsed;
            mExpandIndicatorController.ChangeState(mCollapsed);
            // Set before the animation starts so OnInterceptTouchEvent takes every touch until
            // OnAnimationEnd clears it.
            mAnimating = true;

            // Expanding grows by the hidden part of the text: layout 400, full text 900 and
            // current text 300 give 400 + 900 - 300 = 1000. With no TextView the nullable sum
            // falls back to 0. Collapsing targets mCollapsedHeight.
            Animation animation = !mCollapsed
                    ? new ExpandCollapseAnimation(this,
                        Height, (Height + mTextHeightWithMaxLines - mTv?.Height) ?? 0) :
                    new ExpandCollapseAnimation(this, Height, mCollapsedHeight);
            // Keeps the last frame applied after the end until OnAnimationEnd calls
            // ClearAnimation.
            animation.FillAfter = true;
            animation.SetAnimationListener(new ExpandableTextViewAnimation(this));
            ClearAnimation();
            StartAnimation(animation);
        }

        /// <summary>
        /// Returning true while animating stops the children, including the text and toggle, from
        /// receiving touches; otherwise touches pass through.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev) => mAnimating;

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            // The children exist only once inflation finishes, so they are looked up here;
            // FindViews throws when the toggle is missing.
            FindViews();

            if (bindLaterText == null) { return; }
            if (mTv is { } textView) {textView.Text = bindLaterText; }
            ReinitializeLayout(bindLaterText);
            bindLaterText = null;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // If no change, measure and return
            if (!mRelayout || Visibility == ViewStates.Gone || mToggleView == null || mTv == null)
            {
                // Plain measure when no text change is pending, the control is hidden, or the
                // children have not been found.
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
                return;
            }

            // Setup with optimistic case
            // i.e. Everything fits. No toggle needed.
            mRelayout = false;
            // Removing the cap first lets the next measure report the text's full LineCount.
            mToggleView.Visibility = ViewStates.Gone;
            mTv.SetMaxLines(int.MaxValue);

            // Measure
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            // If the text fits in collapsed mode, we are done.
            if (mTv.LineCount <= mMaxCollapsedLines) { return; }

            // Saves the text height w/ max lines
            mTextHeightWithMaxLines = GetRealTextViewHeight(mTv);

            // Doesn't fit in collapsed mode. Collapse text view as needed. Show
            // toggle.
            if (mCollapsed) { mTv.SetMaxLines(mMaxCollapsedLines); }
            // The toggle stays visible when expanded so the text can be collapsed again.
            mToggleView.Visibility = ViewStates.Visible;

            // Re-measure with new setup
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            // Only the collapsed layout gives the height and margin that the collapse animation
            // returns to.
            if (mCollapsed)
            {
                // Gets the margin between the TextView's bottom and the ViewGroup's bottom
                mTv.Post(new Runnable(() =>
                {
                    // Posted so the value is read from final Height values after layout, not from
                    // this measure pass.
                    mMarginBetweenTxtAndBottom = Height - mTv.Height;
                }));
                // Saves the collapsed height of this ViewGroup
                mCollapsedHeight = MeasuredHeight;
            }
        }

        /// <summary>
        /// Alpha 0 is transparent and 1 opaque; used for the fade during the animation.
        /// </summary>
        internal static void ApplyAlphaAnimation(View view, float alpha) => view.Alpha = alpha;

        public void SetOnExpandStateChangeListener(IOnExpandStateChangeListener listener) => mListener = listener;

        public String Text
        {
            get => mTv?.Text ?? String.Empty;
            set {
                // Before inflation finishes there is no TextView yet, so the value waits in
                // bindLaterText.
                if (mTv == null)
                {
                    bindLaterText = value;
                    return;
                }
                mTv.Text = value;
                ReinitializeLayout(value);
            }
        }

        /// <summary>
        /// Flags a relayout, hides the control for null or empty text, and cancels any running
        /// animation. It also resets the height to wrap content, since the animation leaves a fixed
        /// pixel height in the layout params.
        /// </summary>
        private void ReinitializeLayout(string value) {
            mRelayout = true;
            Visibility = TextUtils.IsEmpty(value) ? ViewStates.Gone : ViewStates.Visible;
            ClearAnimation();
            var layoutParameters = LayoutParameters;
            if (layoutParameters != null)
            {
                layoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
            }
            RequestLayout();
        }

        private void FindViews()
        {
            mTv = (TextView)FindViewById(mExpandableTextId);
            // With mExpandToggleOnTextClick false the text gets no click listener, so only the
            // toggle expands or collapses.
            mTv?.SetOnClickListener(mExpandToggleOnTextClick ? this : null);
            // Ensure toggle view exists
            mToggleView = FindViewById(mExpandCollapseToggleId);
            if (mToggleView == null)
            {
                throw new Java.Lang.Exception("Could not find ToggleView");
            }

            // Define elements required for managing the state, based on which controller are we using.
            mExpandIndicatorController.SetView(mToggleView);
            // Shows the indicator for the current state right after binding the view; calls made
            // before SetView change nothing.
            mExpandIndicatorController.ChangeState(mCollapsed);
            mToggleView.SetOnClickListener(this);
        }

        private static int GetRealTextViewHeight(TextView textView)
        {
            // Top of the line after the last one, which is the bottom of all lines: 10 lines of 40
            // px give 400. The text part is 0 while no Layout is built.
            int textHeight = textView.Layout?.GetLineTop(textView.LineCount) ?? 0;
            int padding = textView.CompoundPaddingTop + textView.CompoundPaddingBottom;
            return textHeight + padding;
        }

        /// <summary>
        /// Image toggles use the on and off drawables, with the arrow drawables as fallbacks; text
        /// toggles read the same two attributes as strings, empty when absent.
        /// </summary>
        private static IExpandIndicatorController SetupExpandToggleController(Context context, TypedArray typedArray)
        {
            int mTogglePosition = typedArray.GetInt(Resource.Styleable.ExpandableTextView_expandToggleType,
                DEFAULT_TOGGLE_TYPE);

            switch (mTogglePosition)
            {
                case EXPAND_INDICATOR_IMAGE_BUTTON:
                    Drawable expandDrawable = typedArray.GetDrawable(
                        Resource.Styleable.ExpandableTextView_expandToggleOnDrawable);
                    Drawable collapseDrawable = typedArray.GetDrawable(
                        Resource.Styleable.ExpandableTextView_expandToggleOffDrawable);
                    expandDrawable ??= context.Resources?.GetDrawable(Resource.Drawable.ic_action_arrow_down, context.Theme);
                    collapseDrawable ??= context.Resources?.GetDrawable(Resource.Drawable.ic_action_arrow_up, context.Theme);
                    return new ImageButtonExpandController(expandDrawable, collapseDrawable);
                case EXPAND_INDICATOR_TEXT_VIEW:
                    String expandText = typedArray.GetString(
                        Resource.Styleable.ExpandableTextView_expandToggleOnDrawable) ?? String.Empty;
                    String collapseText = typedArray.GetString(
                        Resource.Styleable.ExpandableTextView_expandToggleOffDrawable) ?? String.Empty;
                    return new TextViewExpandController(expandText, collapseText);
                default:
                    throw new IllegalStateException("Must be of enum: ExpandableTextView_" +
                                                    "expandToggleType, one of EXPAND_INDICATOR_IMAGE_BUTTON or EXPAND_INDICATOR_TEXT_VIEW.");
            }
        }

        /// <summary>
        /// Called when an animation ends, with isExpanded set to the inverse of mCollapsed.
        /// </summary>
        public interface IOnExpandStateChangeListener
        {
            void onExpandStateChanged(TextView textView, bool isExpanded);
        }

        private sealed class ExpandCollapseAnimation : Animation
        {
            private readonly ExpandableTextViewLayout mTargetView;
            private readonly int mStartHeight;
            private readonly int mEndHeight;

            public ExpandCollapseAnimation(ExpandableTextViewLayout view, int startHeight, int endHeight)
            {
                mTargetView = view;
                mStartHeight = startHeight;
                mEndHeight = endHeight;
                Duration = view.mAnimationDuration;
            }

            protected override void ApplyTransformation(float interpolatedTime, Transformation t)
            {
                if (mTargetView.mTv == null) { return; }
                // Linear between start and end: going from 400 to 1000, interpolatedTime 0.5 gives
                // 700.
                int newHeight = (int)((mEndHeight - mStartHeight) * interpolatedTime + mStartHeight);

                // The text's max height tracks the layout height minus the bottom margin, so lines
                // are revealed or hidden gradually.
                mTargetView.mTv.SetMaxHeight(newHeight - mTargetView.mMarginBetweenTxtAndBottom);

                // Fades only when the start alpha isn't 1, rising linearly to 1: with 0.7, halfway
                // gives 0.7 + 0.5 * 0.3 = 0.85.
                if (Float.Compare(mTargetView.mAnimAlphaStart, 1f) != 0)
                {
                    ApplyAlphaAnimation(mTargetView.mTv, mTargetView.mAnimAlphaStart + interpolatedTime * (1 - mTargetView.mAnimAlphaStart));
                }

                var layoutParameters = mTargetView.LayoutParameters;
                if (layoutParameters != null)
                {
                    // Writing the layout params height is what resizes the layout; the end value
                    // stays there after the animation.
                    layoutParameters.Height = newHeight;
                }
                mTargetView.RequestLayout();
            }

            /// <summary>
            /// Tells the framework that the animation changes bounds on each frame.
            /// </summary>
            public override bool WillChangeBounds() => true;
        }

        /// <summary>
        /// Both implementations ignore ChangeState until SetView has given them a view.
        /// </summary>
        private interface IExpandIndicatorController
        {
            void ChangeState(bool collapsed);

            void SetView(View toggleView);
        }

        /// <summary>
        /// Toggle controller, Image Button click initiator.
        /// </summary>
        private class ImageButtonExpandController : IExpandIndicatorController
        {
            private readonly Drawable mExpandDrawable;
            private readonly Drawable mCollapseDrawable;
            private ImageButton mImageButton;

            public ImageButtonExpandController(Drawable expandDrawable, Drawable collapseDrawable)
            {
                mExpandDrawable = expandDrawable;
                mCollapseDrawable = collapseDrawable;
            }

            public void ChangeState(bool collapsed)
            {
                // Collapsed shows the expand image, expanded shows the collapse image.
                mImageButton?.SetImageDrawable(collapsed ? mExpandDrawable : mCollapseDrawable);
            }

            public void SetView(View toggleView)
            {
                // Throws InvalidCastException when the toggle view isn't an ImageButton.
                mImageButton = (ImageButton)toggleView;
            }
        }

        /// <summary>
        /// Toggle controller, Text View click initiator.
        /// </summary>
        private class TextViewExpandController : IExpandIndicatorController
        {
            private readonly String mExpandText;
            private readonly String mCollapseText;
            private TextView mTextView;

            public TextViewExpandController(String expandText, String collapseText)
            {
                mExpandText = expandText;
                mCollapseText = collapseText;
            }

            public void ChangeState(bool collapsed)
            {
                // Collapsed shows the expand text, expanded shows the collapse text.
                if (mTextView != null) {mTextView.Text = collapsed ? mExpandText : mCollapseText; }
            }

            public void SetView(View toggleView)
            {
                // Throws InvalidCastException when the toggle view isn't a TextView.
                mTextView = (TextView)toggleView;
            }
        }
    }

    /// <summary>
    /// Listener for ExpandCollapseAnimation: sets the start alpha when the animation begins. When
    /// it ends, it unlocks touches, reports the new state and applies the final line cap.
    /// </summary>
    public class ExpandableTextViewAnimation : Object, Animation.IAnimationListener
    {

        #region Fields

        private readonly ExpandableTextViewLayout expandableTextViewLayout;

        #endregion

        #region Constructors

        public ExpandableTextViewAnimation(ExpandableTextViewLayout expandableTextViewLayout)
        {
            this.expandableTextViewLayout = expandableTextViewLayout;
        }

        #endregion

        public void OnAnimationEnd(Animation? animation)
        {
            // Removes the FillAfter frame; the height written to the layout params remains.
            expandableTextViewLayout.ClearAnimation();
            expandableTextViewLayout.mAnimating = false;
            if (expandableTextViewLayout.mTv is null ) { return; }
            expandableTextViewLayout.mListener?.onExpandStateChanged(expandableTextViewLayout.mTv,
                !expandableTextViewLayout.mCollapsed);
            // Collapsed ends with the cap back at mMaxCollapsedLines, expanded ends with no cap.
            expandableTextViewLayout.mTv.SetMaxLines(expandableTextViewLayout.mCollapsed
                ? expandableTextViewLayout.mMaxCollapsedLines
                : int.MaxValue);
        }

        public void OnAnimationRepeat(Animation? animation) { }

        public void OnAnimationStart(Animation? animation)
        {
            if (expandableTextViewLayout.mTv == null) { return; }
            // Sets the start alpha before the first frame so the fade begins from it.
            ExpandableTextViewLayout.ApplyAlphaAnimation(expandableTextViewLayout.mTv, expandableTextViewLayout.mAnimAlphaStart);
        }
    }
}
