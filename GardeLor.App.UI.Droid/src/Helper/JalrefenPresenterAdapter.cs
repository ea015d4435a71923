using System;
using System.Collections.Specialized;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Binding.Extensions;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using static AndroidX.RecyclerView.Widget.RecyclerView;

namespace GardeLor.App.UI.Droid.Helper
{
    /// <summary>
    /// Recycler adapter for form bricks: wires post-inflation hooks and forwards EditText focus
    /// changes to a single listener.
    /// </summary>
    public class JalrefenPresenterAdapter : MvxRecyclerAdapter
    {
        private readonly View.IOnFocusChangeListener changeListener;
        private Handler updateUiHandler;

        public JalrefenPresenterAdapter(
            IMvxAndroidBindingContext bindingContext,
            View.IOnFocusChangeListener changeListener) : base(bindingContext)
        {
            this.changeListener = changeListener;
            // Stable ids let RecyclerView keep views across full data-set refreshes instead of
            // rebinding every row.
            this.HasStableIds = true;
        }

        /// <summary>
        /// Only has an effect while a handler exists; repeated recycle events within 25 ms collapse
        /// into one refresh because the pending callback is removed before reposting.
        /// </summary>
        public void ViewRecycled(object sender, RecyclerEventArgs e)
        {
            if (updateUiHandler == null) return;

            updateUiHandler?.RemoveCallbacks(UpdateUI);
            updateUiHandler?.PostDelayed(UpdateUI, 25);
        }

        /// <summary>
        /// Runs a full refresh once, then drops the handler so later recycle events do nothing.
        /// </summary>
        private void UpdateUI()
        {
            try
            {
                this.NotifyDataSetChanged();
                updateUiHandler?.Dispose();
                updateUiHandler = null;
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// The id comes from the item's hash code, so two items with equal hashes share an id and a
        /// null item maps to -1.
        /// </summary>
        public override long GetItemId(int position)
        {
            return GetItem(position)?.GetHashCode() ?? -1;
        }

        protected override View InflateViewForHolder(
            ViewGroup parent,
            int viewType,
            IMvxAndroidBindingContext bindingContext)
        {
            // View type -1 is inflated without hooks or focus wiring.
            if (viewType == -1) return base.InflateViewForHolder(parent, viewType, bindingContext);

            var returnView = base.InflateViewForHolder(parent, viewType, bindingContext);

            // Leaves implementing IDoAfterInflation get the binding context before focus handlers
            // are attached.
            var leaves = returnView.GetViewTreeLeaves<View>();
            foreach (var leaf in leaves)
                if (leaf is IDoAfterInflation inflation)
                    inflation.OnInflated(bindingContext);

            var editTexts = returnView.GetViewTreeLeaves<EditText>();
            // Every EditText in the inflated row reports focus through the one listener passed to
            // the constructor.
            foreach (var editText in editTexts) editText.FocusChange += this.OnEditTextFocusChange;

            return returnView;
        }

        private void OnEditTextFocusChange(object sender, View.FocusChangeEventArgs e)
        {
            changeListener.OnFocusChange((View) sender, e.HasFocus);
        }

        /// <summary>
        /// Removals trigger a full refresh rather than an item-removed notification; every other
        /// action goes to the base handling.
        /// </summary>
        public override void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                NotifyDataSetChanged();
            }
            else
            {
                base.NotifyDataSetChanged(e);
            }
        }

        /// <summary>
        /// Maps an index into ItemsSource to the adapter position of that element.
        /// </summary>
        public int GetIndexOfSection(in int sectionIndex)
        {
            var section = ItemsSource.ElementAt(sectionIndex);
            var position = GetViewPosition(section);
            return position;
        }

        /// <summary>Called when RecyclerView needs a new <see cref="RecyclerView.ViewHolder" /> of the given type to represent
        /// an item.</summary>
        /// <remarks>
        /// <para>This new ViewHolder should be constructed with a new View that can represent the items
        /// of the given type. You can either create a new View manually or inflate it from an XML
        /// layout file.</para>
        /// <para>The new ViewHolder will be used to display items of the adapter using
        /// <see cref="RecyclerView.ViewHolder.BindingContext" />. Since it will be re-used to display different
        /// items in the data set, it is a good idea to cache references to sub views of
        /// the View to avoid unnecessary <see cref="Android.Views.View.FindViewById(int)" /> calls.</para>
        /// </remarks>
        /// <param name="parent">The ViewGroup into which the new View will be added after it is bound to
        /// an adapter position.</param>
        /// <param name="viewType">The view type of the new View.</param>
        /// <returns></returns>
        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (parent == null)
                throw new ArgumentNullException(nameof(parent), "parent is null, cannot get Android Context.");

            if (BindingContext == null)
                throw new InvalidOperationException("BindingContext is null. Cannot inflate view for ViewHolder");

            // Each view holder gets its own binding context built from the parent's Context.
            var bindingContext =
                new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder, null);

            var view = InflateViewForHolder(parent, viewType, bindingContext);
            // The holder id is the view type, which the template selector sets to a layout
            // resource id.
            var vh = new NonClickMvxRecyclerViewHolder(view, bindingContext) {Id = viewType};

            return vh;
        }
    }
}
