/*
 * A recycler adapter for the smap list that appends one extra cell after the bound items. That
 * cell uses the item_install_add layout, and clicking it runs the view model's
 * navigate-to-installation command instead of the normal item click. The adapter listens to the
 * view model's SmapInfos collection and refreshes the whole list on any change. Assigning
 * ListViewModel moves this subscription from the old model to the new one.
 */
using System;
using System.Collections.Specialized;
using Android.Content;
using Android.Views;
using MvvmCross.Binding.Extensions;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Runtime.ViewModel;

namespace GardeLor.App.UI.Droid.Helper
{
    public class MainPageGridMvxAdapter : MvxRecyclerAdapter
    {
        private ListOfSmapsViewModel listViewModel;

        public ListOfSmapsViewModel ListViewModel
        {
            get => listViewModel;
            set
            {
                // The previous model is unsubscribed before the swap, so that its collection no
                // longer calls into this adapter.
                if (listViewModel != null)
                {
                    listViewModel.SmapInfos.CollectionChanged -= SmapInfosOnCollectionChanged;
                }

                listViewModel = value;

                if (listViewModel != null)
                {
                    listViewModel.SmapInfos.CollectionChanged += SmapInfosOnCollectionChanged;
                }
            }
        }

        public MainPageGridMvxAdapter() : base()
        {

        }

        public MainPageGridMvxAdapter(IMvxAndroidBindingContext bindingContext, ListOfSmapsViewModel listViewModel) : base(bindingContext)
        {
            ListViewModel = listViewModel;
        }

        public MainPageGridMvxAdapter(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Any position at or past the number of items is the trailing add cell, and it gets the
        /// binding context's data context as its item. For example, with 3 items ItemCount is 4 and
        /// position 3 is the add cell.
        /// </summary>
        public override object GetItem(int position)
        {
            if (position >= ItemsSource.Count())
            {
                return BindingContext?.DataContext;
            }

            return base.GetItem(position);
        }

        /// <summary>
        /// Reports one more than the base count for the add cell, so the count is 1 even when no
        /// items are bound.
        /// </summary>
        public override int ItemCount => base.ItemCount + 1;

        public override int GetItemViewType(int position)
        {
            if (position >= ItemsSource.Count())
            {
                return Resource.Layout.item_install_add;
            }

            return base.GetItemViewType(position);
        }

        protected override void OnItemViewClick(object sender, EventArgs e)
        {
            // The add cell is recognized by its view type, which is the layout id returned by
            // GetItemViewType.
            if (sender is MvxRecyclerViewHolder mvxRecyclerViewHolder &&
                mvxRecyclerViewHolder.ItemViewType == Resource.Layout.item_install_add)
            {
                OpenAddSmapView();
                return;
            }

            base.OnItemViewClick(sender, e);
        }

        private void OpenAddSmapView()
        {
            // The command's task is started but not awaited.
            ListViewModel?.NavigateToInstallationCommand.ExecuteAsync();
        }

        public int GetPositionInView(MvxViewModel mvxViewModel)
        {
            return GetViewPosition(mvxViewModel);
        }

        private void SmapInfosOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            // Every known action triggers a full refresh rather than a ranged notification, and
            // any other action value throws.
            switch (eventArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    NotifyDataSetChanged();
                    break;
                case NotifyCollectionChangedAction.Remove:
                    NotifyDataSetChanged();
                    break;
                case NotifyCollectionChangedAction.Replace:
                    NotifyDataSetChanged();
                    break;
                case NotifyCollectionChangedAction.Move:
                    NotifyDataSetChanged();
                    break;
                case NotifyCollectionChangedAction.Reset:
                    NotifyDataSetChanged();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
