/*
 * MvxRecyclerView whose adapter is a PopupMvxRecyclerAdapter configured from XML attributes: the
 * popup menu resource, whether a single click shows the menu, and whether dividers are drawn.
 * Subclasses pass their own adapter to the four-argument constructor; the shorter constructors
 * create a plain PopupMvxRecyclerAdapter.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using MvvmCross.DroidX.RecyclerView;

namespace GardeLor.App.UI.Droid.Controls
{
    public class PopupMvxRecyclerView : MvxRecyclerView
    {
        public PopupMvxRecyclerView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public PopupMvxRecyclerView(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs, defStyle, new Helper.PopupMvxRecyclerAdapter(context)) { }

        public PopupMvxRecyclerView(Context context, IAttributeSet attrs, int defStyle, Helper.PopupMvxRecyclerAdapter adapter) : base(context, attrs, defStyle, adapter)
        {
            TypedArray popupMvxRecyclerView = context.ObtainStyledAttributes(attrs, Resource.Styleable.PopupMvxRecyclerView);
            bool dividerNeeded;
            // Recycle runs in finally so the TypedArray is released even if a read throws.
            try
            {
                // 0 means no popup menu resource was set.
                adapter.popupMenuResource = popupMvxRecyclerView.GetResourceId(Resource.Styleable.PopupMvxRecyclerView_popupMenu, 0);
                adapter.showMenuOnSingleClick = popupMvxRecyclerView.GetBoolean(Resource.Styleable.PopupMvxRecyclerView_popupMenuOnSingleClick, false);
                dividerNeeded = popupMvxRecyclerView.GetBoolean(Resource.Styleable.PopupMvxRecyclerView_divider, false);
            }
            finally
            {
                popupMvxRecyclerView.Recycle();
            }

            if (!dividerNeeded) { return; }
            
            // The vertical divider between items uses the app's divider drawable.
            DividerItemDecoration itemDecorator = new DividerItemDecoration(context, DividerItemDecoration.Vertical)
            {
                Drawable = ContextCompat.GetDrawable(context, Resource.Drawable.divider)
            };
            AddItemDecoration(itemDecorator);
        }

        public PopupMvxRecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
