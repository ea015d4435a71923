/*
 * Holds one RecyclerView item view and binds it to its item through an MvvmCross binding context,
 * without wiring any click handling. The binding context is given once and cannot be replaced;
 * only its DataContext changes. On detach, the current data context is parked in a cache and the
 * binding is cleared. On attach, the cached context is put back. Recycling, or setting a new
 * DataContext, drops the cache so a reused row never gets its previous item back.
 */
using System;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace GardeLor.App.UI.Droid.Helper
{
    public class NonClickMvxRecyclerViewHolder : RecyclerView.ViewHolder, IMvxRecyclerViewHolder
    {
        private readonly IMvxBindingContext bindingContext;
        private          object             cachedDataContext;

        public NonClickMvxRecyclerViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView)
        {
            this.bindingContext = context;
        }

        /// <summary>
        /// The runtime uses this constructor to wrap an existing Java peer; no binding context is
        /// assigned on this path.
        /// </summary>
        [Preserve(Conditional = true)]
        protected NonClickMvxRecyclerViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        public event EventHandler<EventArgs> Click;
        public event EventHandler<EventArgs> LongClick;

        public IMvxBindingContext BindingContext
        {
            get => bindingContext;
            // Any assignment throws, so the context passed to the constructor is the only one this
            // holder ever uses.
            set => throw new NotImplementedException("BindingContext is readonly in the list item");
        }

        public int Id { get; set; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set
            {
                bindingContext.DataContext = value;
                // Dropping the cache stops a later attach from overwriting this new value with the
                // one saved at detach.
                cachedDataContext          = null;
            }
        }

        public void OnAttachedToWindow()
        {
            // The cached context is restored only when nothing was assigned while detached; a
            // DataContext set in between wins.
            if (cachedDataContext != null && this.DataContext == null)
                this.BindingContext.DataContext = cachedDataContext;

            cachedDataContext = null;
        }

        public void OnDetachedFromWindow()
        {
            // the context will not be reset because the view will reappear. just clear the binding context
            cachedDataContext          = DataContext;
            this.BindingContext.DataContext = null;
        }

        public void OnViewRecycled()
        {
            // this view is being recycled - therefore context won't be restored even when it is displayed again
            cachedDataContext          = null;
            this.BindingContext.DataContext = null;
        }

        /// <summary>
        /// The data context is cleared before the bindings are removed, and the context is then
        /// disposed if it implements IDisposable.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            cachedDataContext = null;
            //dispose everything the context now owns - if there is anything
            bindingContext.DataContext = null;
            this.bindingContext.ClearAllBindings();
            this.bindingContext.DisposeIfDisposable();
            base.Dispose(disposing);
        }
    }
}
