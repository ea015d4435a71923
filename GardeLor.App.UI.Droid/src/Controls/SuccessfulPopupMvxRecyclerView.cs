/*
 * PopupMvxRecyclerView backed by a SuccessfulPopupMvxAdapter. The attribute constructors pass it
 * to the base constructor, which reads the popup menu, single-click and divider settings into that
 * adapter; the handle constructor reads no attributes.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using GardeLor.App.UI.Droid.Helper;

namespace GardeLor.App.UI.Droid.Controls
{
    public class SuccessfulPopupMvxRecyclerView : PopupMvxRecyclerView
    {
        public SuccessfulPopupMvxRecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public SuccessfulPopupMvxRecyclerView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public SuccessfulPopupMvxRecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle, new SuccessfulPopupMvxAdapter(context)) { }
    }
}
