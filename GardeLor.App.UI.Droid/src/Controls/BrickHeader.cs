/*
 * A LinearLayout that inflates a brick header through an MvvmCross Android binding context, binds
 * the header text to the view model and opens a calculation popup when the header text or its icon
 * is clicked. The constructor builds the binding context, inflates the layout, looks up the two
 * child views and defers binding until a DataContext arrives. A click inflates the calculation
 * layout into a PopupWindow placed below the clicked view and kept inside the padded visible
 * window frame. A layout-change handler moves the popup again whenever its content relayouts. On
 * detach the DataContext is cached and cleared, and on attach it is restored.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using Exception = System.Exception;

namespace GardeLor.App.UI.Droid.Controls
{
    /// <summary>
    /// Custom Layout Group, enthält Header + Button fuer Calculation
    /// </summary>
    /// <seealso cref="Android.Widget.LinearLayout" />
    /// <seealso cref="MvvmCross.Binding.BindingContext.IMvxBindingContextOwner" />
    [Register("gardelor.app.ui.droid.controls.BrickHeader")]
    public sealed class BrickHeader : LinearLayout, IMvxBindingContextOwner
    {
        #region Constructors

        /// <summary>
        /// Wraps an existing Java instance without creating the binding context, so
        /// androidBindingContext stays null on this path and the null checks in DataContext and the
        /// click handler cover it.
        /// </summary>
        public BrickHeader(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public BrickHeader(Context context, IAttributeSet attrs = null)
            : this(context, attrs, 0, 0)
        {
        }

        public BrickHeader(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes = 0)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            // The context must exist before SetupLayout, because BindingInflate runs through it
            // and the inflated views take part in its bindings.
            androidBindingContext = new MvxAndroidBindingContext(
                context,
                MvxAndroidBindingContextHelpers.Current()
                    .LayoutInflaterHolder);

            // Layout comes first so headerText exists when the deferred binding block targets it.
            SetupLayout();
            SetupBinding();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Forwards to the binding context; with no context the getter yields null and the setter
        /// does nothing.
        /// </summary>
        public object DataContext
        {
            get
            {
                return androidBindingContext?.DataContext;
            }
            set
            {
                if (androidBindingContext != null)
                {
                    androidBindingContext.DataContext = value;
                }
            }
        }

        public IMvxBindingContext BindingContext
        {
            get
            {
                return androidBindingContext;
            }
            set
            {
                // The binding context is fixed at construction, so every set throws.
                throw new NotImplementedException(
                    "BindingContext is readonly in the list item");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Inflation in SetupLayout also lands here, but RegisterEvents returns early until both
        /// child fields have been looked up.
        /// </summary>
        public override void OnViewAdded(View child)
        {
            base.OnViewAdded(child);

            RegisterEvents();
        }

        public override void OnViewRemoved(View child)
        {
            base.OnViewRemoved(child);

            // Removing any child detaches the click handlers from both views.
            UnRegisterEvents();
        }

        private void RegisterEvents()
        {
            if (iconCalculation == null || headerText == null)
            {
                return;
            }

            // Removing before adding keeps exactly one handler per view, however often this runs
            // from OnViewAdded and SetupLayout.
            iconCalculation.Click -= CalculationButtonOnClick;
            headerText.Click -= CalculationButtonOnClick;

            iconCalculation.Click += CalculationButtonOnClick;
            headerText.Click += CalculationButtonOnClick;
        }

        private void UnRegisterEvents()
        {
            if (iconCalculation == null || headerText == null)
            {
                return;
            }

            headerText.Click -= CalculationButtonOnClick;
            iconCalculation.Click -= CalculationButtonOnClick;
        }

        private void SetupLayout()
        {
            androidBindingContext?.BindingInflate(Resource.Layout.listitem_brick_header, this);

            // Lookups must follow the inflate call, which creates these views.
            headerText = FindViewById<TextView>(Resource.Id.headerText);
            iconCalculation = FindViewById<ImageView>(Resource.Id.iconCalculation);

            RegisterEvents();
        }

        private void SetupBinding()
        {
            // The block waits until a DataContext is assigned, and no bindings are created when
            // the view model does not implement IHeaderBindingViewModel.
            this.DelayBind(() =>
            {
                if (!(DataContext is IHeaderBindingViewModel viewModel))
                {
                    return;
                }

                var set = this.CreateBindingSet<BrickHeader, IHeaderBindingViewModel>();

                // Number bricks use a combiner that also receives NumberType as a fourth value.
                // All other bricks use a three-value combiner, and both combiners are looked up by
                // name.
                if (viewModel is NumberBrickViewModel)
                {
                    set.Bind(headerText)
                        .For(i => i.TextFormatted)
                        .ByCombining("NumberBrickHeaderCombiner", x => x.Header, x => x.IsRequired, x => x.HasValidationErrors, x => ((NumberBrickViewModel)x).NumberType);
                }
                else
                {
                    set.Bind(headerText)
                        .For(i => i.TextFormatted)
                        .ByCombining("RequiredBrickHeader", x => x.Header, x => x.IsRequired, x => x.HasValidationErrors);
                }

                // The header text is only clickable-enabled while the view model reports
                // HasDataBinding.
                set.Bind(headerText).For(i => i.Enabled).To(x => x.HasDataBinding);

                set.Apply();
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Bindings are cleared only on a managed dispose, not when called from the
                // finalizer.
                this.ClearAllBindings();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// https://bugzilla.xamarin.com/show_bug.cgi?id=29139
        /// MvxSimpleBindingsetup.BindControls() hat ein problematisches Disposed-Verhalten.
        /// Der Workaround ist im Dispose des Datacontext das ganze BindingControl-Verhalten zu deconstructen,
        /// Bei Windowfocus wird der Datacontext wieder angebunden.
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // Restores only if nothing else was assigned while detached, so a newer DataContext
            // wins.
            if (_cachedDataContext != null && DataContext == null)
            {
                DataContext = _cachedDataContext;
            }
        }

        /// <summary>
        /// https://bugzilla.xamarin.com/show_bug.cgi?id=29139
        /// MvxSimpleBindingsetup.BindControls() hat ein problematisches Disposed-Verhalten.
        /// Der Workaround ist im Dispose des Datacontext das ganze BindingControl-Verhalten zu deconstructen,
        /// Bei Windowfocus wird der Datacontext wieder angebunden.
        /// </summary>
        protected override void OnDetachedFromWindow()
        {
            // Must be read before the next line clears it.
            _cachedDataContext = DataContext;

            DataContext = null;

            base.OnDetachedFromWindow();
        }

        /// <summary>
        /// Each click builds a new popup. The fields keep only the latest popup and anchor, which
        /// ReactOnLayoutChanges reads.
        /// </summary>
        private void CalculationButtonOnClick(object sender, System.EventArgs eventArgs)
        {
            if (androidBindingContext == null)
            {
                return;
            }

            // Opens only for a calculable view model whose HasCalculation is true, or for any
            // result view model.
            if (!(DataContext is ICalculableBrickViewModel viewModel && viewModel.HasCalculation) && !(DataContext is IResultBrickViewModel))
            {
                return;
            }

            // With attachToRoot false the content uses this view for layout parameters but is not
            // added as a child, so OnViewAdded is not triggered.
            var content = androidBindingContext.BindingInflate(Resource.Layout.listitem_brick_calculation, this, false);
            // The sender is headerText or iconCalculation, whichever was clicked.
            var anchor = sender as View;

            this.popupWindow = GetPopup(content);
            this.popupAnchor = anchor;

            ShowPopupOnCorrectLocation(this.popupWindow, anchor);
        }

        private void ShowPopupOnCorrectLocation(PopupWindow popup, View anchor)
        {
            var displayRect = GetAvailableFrameForPopup(anchor);
            var contentView = GetMeasuredContent(popup, displayRect);
            var anchorLocation = GetAnchorLocation(anchor);

            // Without content or anchor the popup falls back to position 0,0.
            var x = 0;
            var y = 0;

            if (contentView != null && anchor != null)
            {
                y = GetPopupTop(displayRect, contentView.MeasuredHeight, anchorLocation.Y, anchor.Height);
                x = GetPopupLeft(displayRect, contentView.MeasuredWidth, anchorLocation.X);

                // Remove-then-add prevents duplicate handlers if the same content is shown again.
                contentView.LayoutChange -= ReactOnLayoutChanges;
                contentView.LayoutChange += ReactOnLayoutChanges;
            }

            popup.ShowAtLocation(anchor, GravityFlags.NoGravity, x, y);
        }

        private View GetMeasuredContent(PopupWindow popup, Rect displayRect)
        {
            var contentView = popup.ContentView;
            // The width is capped at the header's own width and the height at the available frame
            // height, so the measured size fits before positioning.
            contentView?.Measure(
                MeasureSpec.MakeMeasureSpec(Width, MeasureSpecMode.AtMost),
                MeasureSpec.MakeMeasureSpec(displayRect.Height(), MeasureSpecMode.AtMost));

            return contentView;
        }

        /// <summary>
        /// Example: anchor top 400, height 50, content 300, frame bottom 600 gives y = 450; 450 +
        /// 300 exceeds 600, so y becomes 300 and the popup overlaps the anchor. The frame top is
        /// never consulted.
        /// </summary>
        private static int GetPopupTop(Rect displayRect, int contentMeasuredHeight, int anchorTop, int anchorHeight)
        {
            var y = anchorTop + anchorHeight;

            if (y + contentMeasuredHeight > displayRect.Bottom)
            {
                y = displayRect.Bottom - contentMeasuredHeight;
            }

            return y;
        }

        /// <summary>
        /// Example: frame right 1040, content width 600 gives 440. An anchor at x 200 pulls it to
        /// 200, while an anchor at 500 leaves 440, so the right edge meets the frame.
        /// </summary>
        private static int GetPopupLeft(Rect displayRect, int contentMeasuredWidth, int anchorLeft)
        {
            var x = displayRect.Right - contentMeasuredWidth;

            if (x > anchorLeft)
            {
                x = anchorLeft;
            }

            return x;
        }

        private static Point GetAnchorLocation(View anchor)
        {
            if (anchor == null)
            {
                // A null anchor yields 0,0.
                return new Point();
            }

            var anchorLocation = new int[2];
            anchor.GetLocationInWindow(anchorLocation);

            return new Point(anchorLocation[0], anchorLocation[1]);
        }

        /// <summary>
        /// Example: a visible frame of 0,0,1080,1920 with padding 16 becomes 16,16,1064,1904. If
        /// Resources or the anchor is missing, an empty Rect is returned.
        /// </summary>
        private Rect GetAvailableFrameForPopup(View anchor)
        {
            var edgePadding = Resources?.GetDimensionPixelSize(Resource.Dimension.calculation_popup_edge_padding);
            if (edgePadding == null || anchor == null)
            {
                return new Rect();
            }

            var displayRect = new Rect();
            anchor.GetWindowVisibleDisplayFrame(displayRect);

            return new Rect(
                displayRect.Left + edgePadding.Value,
                displayRect.Top + edgePadding.Value,
                displayRect.Right - edgePadding.Value,
                displayRect.Bottom - edgePadding.Value);
        }

        private static PopupWindow GetPopup(View popupView)
        {
            // WrapContent lets the measured content decide the size. InputMethod.NotNeeded keeps
            // the keyboard from interacting with the popup, and OutsideTouchable lets touches
            // outside it be delivered.
            var popupWindow = new PopupWindow(
                popupView,
                ViewGroup.LayoutParams.WrapContent,
                ViewGroup.LayoutParams.WrapContent)
            {
                InputMethodMode = InputMethod.NotNeeded,
                OutsideTouchable = true
            };

            popupWindow.SetBackgroundDrawable(new ColorDrawable(Color.White));
            popupWindow.Elevation = 5;

            return popupWindow;
        }

        /// <summary>
        /// Reruns the same placement as the initial show, using the content's new measured size.
        /// Update with -1 for width and height keeps the current size, and any exception is
        /// swallowed.
        /// </summary>
        private void ReactOnLayoutChanges(object sender, View.LayoutChangeEventArgs layoutChangeEventArgs)
        {
            try
            {
                var anchor = this.popupAnchor;
                var popup = this.popupWindow;
                if (popup == null || anchor == null)
                {
                    return;
                }

                // das gleiche wie in ShowPopupOnCorrectLocation
                var displayRect = GetAvailableFrameForPopup(anchor);
                // The sender is the popup's content view that raised LayoutChange.
                var contentView = (View) sender;
                var anchorLocation = GetAnchorLocation(anchor);

                var y = GetPopupTop(displayRect, contentView.MeasuredHeight, anchorLocation.Y, anchor.Height);
                var x = GetPopupLeft(displayRect, contentView.MeasuredWidth, anchorLocation.X);

                popup.Update(x, y, -1, -1);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        #endregion

        #region Fields

        private TextView headerText;
        private ImageView iconCalculation;
        private View popupAnchor;
        private PopupWindow popupWindow;
        /// <summary>
        /// Holds the DataContext between OnDetachedFromWindow and OnAttachedToWindow.
        /// </summary>
        private object _cachedDataContext;
        private readonly IMvxAndroidBindingContext androidBindingContext;

        #endregion
    }
}
