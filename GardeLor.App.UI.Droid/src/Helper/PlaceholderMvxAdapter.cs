/*
 * An adapter that shows a placeholder row at position 0, ahead of the bound items. Every other
 * position is shifted down by one before it reaches the base adapter. The placeholder row cannot
 * be selected and has its own templates for the normal view and the drop-down view. Setting either
 * template id refreshes the adapter, but only when items are bound.
 */
using Android.Content;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.Views;

namespace GardeLor.App.UI.Droid.Helper
{
    public class PlaceholderMvxAdapter : MvxAdapter
    {
        private const int additionalItems = 1;

        private readonly LayoutInflater layoutInflater;

        private int placeholderTemplateId = -1;
        private int placeholderDropdownTemplateId = -1;

        public PlaceholderMvxAdapter(Context context) : base(context)
        {
            layoutInflater = LayoutInflater.FromContext(context);
        }

        public virtual int PlaceholderTemplateId
        {
            get => placeholderTemplateId;

            set
            {
                if (placeholderTemplateId == value)
                {
                    return;
                }

                placeholderTemplateId = value;

                if (ItemsSource != null)
                {
                    NotifyDataSetChanged();
                }
            }
        }

        public virtual int PlaceholderDropDownTemplateId
        {
            get => placeholderDropdownTemplateId;

            set
            {
                if (placeholderDropdownTemplateId == value)
                {
                    return;
                }

                placeholderDropdownTemplateId = value;

                if (ItemsSource != null)
                {
                    NotifyDataSetChanged();
                }
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (position == 0)
            {
                // A new placeholder view is inflated on every call; convertView is not reused.
                return layoutInflater?.Inflate(placeholderTemplateId, parent, false);
            }

            // convertView is not passed on, because with a single view type a recycled view could
            // be the placeholder's layout.
            return base.GetView(position, null, parent);
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            if (position == 0)
            {
                // With no drop-down template set, a blank View takes the placeholder's place in
                // the drop-down list.
                return placeholderDropdownTemplateId != -1 
                    ? layoutInflater?.Inflate(placeholderDropdownTemplateId, parent, false) ?? new View(Context) 
                    : new View(Context);
            }

            return base.GetDropDownView(position, null, parent);
        }

        public override int Count
        {
            get
            {
                var baseCount = base.Count;
                // With no items there is no placeholder either. For example, 3 items give a count
                // of 4, and 0 items give 0.
                return baseCount == 0 ? baseCount : baseCount + additionalItems;
            }
        }

        public override object GetRawItem(int position)
        {
            // Row positions are one ahead of the items, so position 1 returns item 0.
            return position == 0 ? null : base.GetRawItem(position - 1);
        }

        public override int GetPosition(object item)
        {
            // Adds one so that the returned position matches the shifted rows.
            return base.GetPosition(item) + 1;
        }

        public override int GetItemViewType(int position)
        {
            // The placeholder and the items share one view type, which is why GetView and
            // GetDropDownView do not pass on recycled views.
            return 0;
        }

        public override int ViewTypeCount => 1;
        
        public override long GetItemId(int position)
        {
            // The placeholder row gets id -1, and every other row gets the id of the item one
            // index earlier.
            return position < 1 ? position - 1 : base.GetItemId(position - 1);
        }

        public override bool AreAllItemsEnabled()
        {
            // Returning false makes the list ask IsEnabled for each row, which disables the
            // placeholder row.
            return false;
        }

        public override bool IsEnabled(int position)
        {
            return position != 0;
        }
    }
}
