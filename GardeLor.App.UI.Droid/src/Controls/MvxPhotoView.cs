/*
 * A zoomable photo view whose image is set from a URL string, so it can be bound, and which drops
 * bitmap assignments it can no longer use.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Runtime;
using Android.Util;
using Android.Views;
using ImageViews.Photo;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;

namespace GardeLor.App.UI.Droid.Controls
{
    public sealed class MvxPhotoView : PhotoView
    {
        private string imageUrl;

        public MvxPhotoView(Context context, IAttributeSet attrs = null, int defStyleAttr = 0) : base(context, attrs, defStyleAttr)
        {
        }

        public MvxPhotoView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public MvxPhotoView(Context context) : this(context, null)
        {
        }

        public MvxPhotoView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public string ImageUrl
        {
            get => imageUrl;
            set
            {
                // Assigning the same value does nothing, so repeated bindings don't reload the
                // image.
                if (imageUrl == value) return;

                // The image is applied through the main-thread dispatcher. The callback reads
                // imageUrl when it runs, so after quick successive changes the latest URL wins,
                // and null clears the view to transparent.
                imageUrl = value;

                // https://forums.xamarin.com/discussion/comment/2081220/#Comment_2081220
                Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() =>
                {
                    if (imageUrl != null) SetImageURI(global::Android.Net.Uri.Parse(imageUrl));
                    else SetImageResource(global::Android.Resource.Color.Transparent);
                });
            }
        }

        public override void SetImageBitmap(Bitmap bm)
        {
            // Skipped when this view's Java peer has already been released.
            if (Handle == System.IntPtr.Zero)
                return;

            // A bitmap whose Java peer is released, or which is recycled, is ignored. Null still
            // passes through and clears the image.
            if (bm != null && (bm.Handle == System.IntPtr.Zero || bm.IsRecycled))
                return;

            base.SetImageBitmap(bm);
        }
    }
}
