/*
 * A ConstraintLayout that MvvmCross binds through DataContext and that moves the end anchors of
 * its top and bottom child views depending on how many text lines the bound data set shows. Each
 * assignment to DataContext calls SetConstraints. Values that are not a BrickViewModel.DataSet
 * leave the layout as it is. With four lines, both views stretch to the parent's end. With three
 * lines, only the top view stretches and the bottom one stops before the middle view. In every
 * other case, both stop before the middle view. Each branch clones the current constraints,
 * replaces the End anchor of the two views and applies the result.
 */
using System;
using Android.Content;
using Android.Util;
using AndroidX.ConstraintLayout.Widget;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using GardeLor.App.Core.Runtime.ViewModel;
using BrickViewModel = GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;

namespace GardeLor.App.UI.Droid.Controls
{
    public class DSABSearchConstraintLayout : ConstraintLayout, IMvxView
    {
        protected DSABSearchConstraintLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(
            javaReference, transfer)
        {
        }

        public DSABSearchConstraintLayout(Context context) : base(context)
        {
        }

        public DSABSearchConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public DSABSearchConstraintLayout(Context context, IAttributeSet attrs, Int32 defStyleAttr) : base(context,
            attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// Backing store for DataContext. It holds whatever the binding assigns, not only data
        /// sets.
        /// </summary>
        private Object dataContext;

        public IMvxViewModel ViewModel { get; set; }

        /// <summary>
        /// The setter re-runs SetConstraints on every assignment, including the same object again.
        /// </summary>
        public Object DataContext
        {
            get
            {
                return dataContext;
            }
            set
            {
                dataContext = value;
                SetConstraints();
            }
        }

        /// <summary>
        /// The as-cast yields null for any other type, and SetConstraints treats that as "leave
        /// unchanged".
        /// </summary>
        private BrickViewModel.DataSet DataSet => DataContext as BrickViewModel.DataSet;

        private void SetConstraints()
        {
            if (DataSet == null)
            {
                return;
            }

            // Converts 12 dp to whole pixels for the gap before the middle view. At a density of
            // 2.0 this is 24 px, and the int cast drops any fraction.
            var margin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 12, this.Context?.Resources?.DisplayMetrics);

            // Checked first, but the two flags cannot both be true, so the order does not change
            // the result.
            if (FourLinesVisible)
            {
                var constraintSet = new ConstraintSet();
                // Cloning copies the constraints of all children, so only the End anchors cleared
                // and reconnected below change.
                constraintSet.Clone(this);
                // Clearing the old End anchor first keeps the previous target from remaining
                // alongside the new one.
                constraintSet.Clear(Resource.Id.search_constraintLayout_top, ConstraintSet.End);
                constraintSet.Clear(Resource.Id.search_constraintLayout_bottom, ConstraintSet.End);
                constraintSet.Connect(Resource.Id.search_constraintLayout_top, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
                constraintSet.Connect(Resource.Id.search_constraintLayout_bottom, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
                constraintSet.ApplyTo(this);
            }
            else if (ThreeLinesVisible)
            {
                var constraintSet = new ConstraintSet();
                constraintSet.Clone(this);
                constraintSet.Clear(Resource.Id.search_constraintLayout_top, ConstraintSet.End);
                constraintSet.Clear(Resource.Id.search_constraintLayout_bottom, ConstraintSet.End);
                constraintSet.Connect(Resource.Id.search_constraintLayout_top, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
                // The bottom view ends at the middle view's start, keeping the margin between
                // them.
                constraintSet.Connect(Resource.Id.search_constraintLayout_bottom, ConstraintSet.End, Resource.Id.search_constraintLayout_middle, ConstraintSet.Start, margin);
                constraintSet.ApplyTo(this);
            }
            else
            {
                // Reached for All entries that have either flag set and for any other entry state,
                // including a null state.
                var constraintSet = new ConstraintSet();
                constraintSet.Clone(this);
                constraintSet.Clear(Resource.Id.search_constraintLayout_top, ConstraintSet.End);
                constraintSet.Clear(Resource.Id.search_constraintLayout_bottom, ConstraintSet.End);
                constraintSet.Connect(Resource.Id.search_constraintLayout_top, ConstraintSet.End, Resource.Id.search_constraintLayout_middle, ConstraintSet.Start, margin);
                constraintSet.Connect(Resource.Id.search_constraintLayout_bottom, ConstraintSet.End, Resource.Id.search_constraintLayout_middle, ConstraintSet.Start, margin);
                constraintSet.ApplyTo(this);
            }
        }

        /// <summary>
        /// Can never be true together with FourLinesVisible, because this property requires both
        /// flags to be false.
        /// </summary>
        private Boolean ThreeLinesVisible
        {
            get
            {
                // True for an All or TitleOnly entry when neither more columns nor hits outside the
                // results are flagged.
                return (DataSet?.EntryState == BrickViewModel.DataSet.EntryStateEnum.All
                        && (!DataSet.ShowMoreColumnsAvailable && !DataSet.HitsOutsideOfResults))
                       || (DataSet?.EntryState == BrickViewModel.DataSet.EntryStateEnum.TitleOnly
                           && (!DataSet.ShowMoreColumnsAvailable && !DataSet.HitsOutsideOfResults));
            }
        }

        private Boolean FourLinesVisible
        {
            get
            {
                // Only TitleOnly entries with more columns or outside hits count as four lines.
                return DataSet?.EntryState == BrickViewModel.DataSet.EntryStateEnum.TitleOnly
                       && (DataSet.ShowMoreColumnsAvailable || DataSet.HitsOutsideOfResults);
            }
        }
    }
}
