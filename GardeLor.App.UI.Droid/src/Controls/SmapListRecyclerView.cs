/*
 * Shows a vertical grid of items through a MainPageGridMvxAdapter whose item template comes from
 * the layout attributes. A long press on an item runs ShowPopupMenuCommand. That command remembers
 * the item's SmapInfoViewModel and opens a popup menu, inflated from the popupMenuResource
 * attribute and anchored on the item's view. Choosing the remove entry then runs that view model's
 * delete command.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Commands;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.UI.Droid.Helper;
using System;
using Android.Views;
using Android.Widget;

namespace GardeLor.App.UI.Droid.Controls
{
    public sealed class SmapListRecyclerView : MvxRecyclerView, PopupMenu.IOnMenuItemClickListener
    {
        private readonly int popupMenuResource;
        private MvxCommand<MvxViewModel> showPopupMenuCommand;
        private SmapInfoViewModel popupMenuContext;

        public SmapListRecyclerView(Context context, IAttributeSet attrs)
            : this(context, attrs, new MainPageGridMvxAdapter())
        {
        }

        /// <summary>
        /// The public constructor passes a new adapter here so it can be configured and attached
        /// once the base view exists.
        /// </summary>
        private SmapListRecyclerView(Context context, IAttributeSet attrs, MainPageGridMvxAdapter adapter)
            : base(context, attrs)
        {
            var itemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            adapter.ItemTemplateId = itemTemplateId;
            Adapter = adapter;
            Adapter.ItemLongClick = ShowPopupMenuCommand;

            var styled = context.ObtainStyledAttributes(attrs, Resource.Styleable.PopupMvxRecyclerView);
            try
            {
                popupMenuResource = styled.GetResourceId(Resource.Styleable.PopupMvxRecyclerView_popupMenuResource, 0);
            }
            finally
            {
                // Recycling in finally returns the styled attributes even when reading them
                // throws.
                styled.Recycle();
            }

            SetLayoutManager(new GridLayoutManager(context, CalculateNoOfColumns(context), LinearLayoutManager.Vertical, false));
        }

        public SmapListRecyclerView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public static int CalculateNoOfColumns(Context context)
        {
            DisplayMetrics displayMetrics = context.Resources?.DisplayMetrics;
            if(displayMetrics == null)
                return 3;
            // The column count is the screen width in density-independent pixels divided by 116,
            // truncated. For example, 1080 px at density 2.75 is about 392.7 dp, which gives 3
            // columns.
            return (int)(displayMetrics.WidthPixels / displayMetrics.Density / 116f);
        }

        public MainPageGridMvxAdapter PageGridAdapter => Adapter as MainPageGridMvxAdapter;

        public MvxViewModel InstallDialogContext
        {
            get
            {
                if (PageGridAdapter == null)
                    return null;
                return PageGridAdapter.ListViewModel;
            }
            // A value that is not a ListOfSmapsViewModel is stored as null.
            set
            {
                var adapter = PageGridAdapter;
                if(adapter != null)
                    adapter.ListViewModel = value as ListOfSmapsViewModel;
            }
        }

        public MvxCommand<MvxViewModel> ShowPopupMenuCommand => 
            showPopupMenuCommand ?? (showPopupMenuCommand = new MvxCommand<MvxViewModel>(ShowSmapPopup));

        private void ShowSmapPopup(MvxViewModel viewModel)
        {
            if (!(viewModel is SmapInfoViewModel))
                return;
            popupMenuContext = (SmapInfoViewModel) viewModel;
            // The item view is found only if its view holder is currently laid out; otherwise no
            // menu appears.
            var position = PageGridAdapter?.GetPositionInView(viewModel) ?? 0;
            View itemView = FindViewHolderForLayoutPosition(position)?.ItemView;
            if (itemView == null)
                return;
            var popupMenu = new PopupMenu(Context, itemView);

            popupMenu.MenuInflater?.Inflate(popupMenuResource, popupMenu.Menu);
            popupMenu.SetOnMenuItemClickListener(this);
            popupMenu.Show();
        }

        public bool OnMenuItemClick(Android.Views.IMenuItem item)
        {
            if (item == null)
                return true;

            if (item.ItemId == Resource.Id.removeMenuEntry)
            {
                // The delete task is started without being awaited. Every menu item, handled or
                // not, is reported as consumed.
                popupMenuContext?.DeleteSmapCommand.ExecuteAsync();
                return true;
            }
            return true;
        }

        /// <summary>
        /// Gives the pixels of content still below the visible area. With a range of 3000, an
        /// offset of 1200 and an extent of 1000 it is 800; at the bottom it is 0.
        /// </summary>
        public int GetScrollRangeLeft()
        => ComputeVerticalScrollRange() - ComputeVerticalScrollOffset() - ComputeVerticalScrollExtent();
    }
}
