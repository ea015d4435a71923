/*
 * Positions an impressum button inside a CoordinatorLayout relative to the smap list. The first
 * time the button's layout is checked against a SwipeRefreshLayout that contains a
 * SmapListRecyclerView, the behavior measures the free height below the list, minus the button's
 * height and margins, and pushes the button down by any shortfall. It then stores the parent, the
 * list and the button. Later layout changes of the list and ListOfSmapsChangedMessage messages
 * repeat this translation with the stored views. During vertical nested scrolling, the list's
 * container is moved up and the button is lifted with it, and the behavior consumes that scroll
 * until the shortfall is used up.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Core.View;
using AndroidX.SwipeRefreshLayout.Widget;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Plugin.Messenger;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Messages;
using GardeLor.App.UI.Droid.Controls;
using Math = System.Math;

namespace GardeLor.App.UI.Droid.Helper
{
    [Register("gardelor.app.ui.droid.helper.StartImpressumButtonBehavior")]
    public class StartImpressumButtonBehavior : CoordinatorLayout.Behavior
    {
        /// <summary>
        /// Set after the first translation. From then on LayoutDependsOn returns early, so the
        /// LayoutChange handler is attached only once.
        /// </summary>
        private bool childIsInitialTranslated;
        private CoordinatorLayout parent;
        private SmapListRecyclerView smapListRecyclerView;
        private View impressumButtonView;
        private MvxSubscriptionToken messengerSubscriptionToken;
        /// <summary>
        /// Lock from the IoC container; translations triggered by layout changes run through it.
        /// </summary>
        private ExtendedLock locker;

        public StartImpressumButtonBehavior()
        {
            // Every constructor subscribes, and the token is kept in a field for as long as the
            // instance lives.
            RegisterForListChanges();
        }

        public StartImpressumButtonBehavior(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            RegisterForListChanges();
        }

        public StartImpressumButtonBehavior(IntPtr javaReference, JniHandleOwnership jniHandleOwnership) : base(javaReference, jniHandleOwnership)
        {
            RegisterForListChanges();
        }

        private void RegisterForListChanges()
        {
            IMvxMessenger messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            // Messages are delivered on the main thread, and each one reruns the translation with
            // the stored views.
            messengerSubscriptionToken = messenger.SubscribeOnMainThread<ListOfSmapsChangedMessage>(SmapListChanged);
            locker = Mvx.IoCProvider.Resolve<ExtendedLock>();
        }

        private void SmapListChanged(ListOfSmapsChangedMessage obj)
        {
            TranslateButtonAfterEvent();
        }

        private async void TranslateAfterLayoutChange(object sender, View.LayoutChangeEventArgs layoutChangeEventArgs)
        {
            // The translation runs on a pool thread through the lock, and TranslateImpressumButton
            // then dispatches the actual TranslationY change to the main thread.
            await locker.DoLatestWithLockAsync(() => Task.Run(TranslateButtonAfterEvent));
        }

        private void TranslateButtonAfterEvent()
        {
            // The fields are copied into locals so that the null check and the call see the same
            // references.
            CoordinatorLayout tempParent = parent;
            SmapListRecyclerView tempSmapsRecyclerView = smapListRecyclerView;
            View tempImpressumButtonView = impressumButtonView;

            if (tempParent == null || tempSmapsRecyclerView == null || tempImpressumButtonView == null)
            {
                return;
            }
            
            TranslateImpressumButton(tempParent, tempSmapsRecyclerView, tempImpressumButtonView);
        }

        public override bool LayoutDependsOn(CoordinatorLayout parent, Java.Lang.Object child, View dependency)
        {
            // Waits until the parent has been measured (height above 0). After the first
            // translation every later call returns here.
            if (child is not View childview || parent.Height == 0 || childIsInitialTranslated)
            {
                return false;
            }

            if (dependency is not SwipeRefreshLayout)
            {
                return false;
            }

            SmapListRecyclerView smapListRecyclerView = TryGetSmapListGridView(dependency);

            if (smapListRecyclerView == null)
            {
                return false;
            }
            // The button is translated before the views are stored and the LayoutChange handler is
            // attached.
            TranslateImpressumButton(parent, smapListRecyclerView, childview);
            this.parent = parent;
            this.smapListRecyclerView = smapListRecyclerView;
            impressumButtonView = childview;
            childIsInitialTranslated = true;
            this.smapListRecyclerView.LayoutChange += TranslateAfterLayoutChange;
            // Always returns false, so the coordinator never treats the container as a dependency;
            // this callback serves only as the point where the first translation happens.
            return false;
        }

        private void TranslateImpressumButton(CoordinatorLayout parent, SmapListRecyclerView recyclerView, View childview)
        {
            //Height of Impressumfooter
            int totalFooterHeight = GetTotalHeightOfView(childview);
            
            //Available Space between ListView and Parent
            //Space is equal translated Space to next List entry with Impressum
            int spaceLeftForImpressumButton = GetSpaceLeftForImpressum(parent, recyclerView) - totalFooterHeight;
            
            // Adds the container's current scroll offset. For example, with 40 px free and a
            // button 100 px tall including margins, spaceLeft is -60 and the translation is 60;
            // with the container at -20 it becomes 40. Free space leaves the translation clamped
            // at 0.
            float translationY = (recyclerView.Parent as View)?.TranslationY ?? 0;
            float translation = (spaceLeftForImpressumButton * -1) + translationY;
            translation = translation < 0 ? 0 : translation;
            // The translation is set on the main thread because this method can run from Task.Run.
            Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() =>
            {
                childview.TranslationY = translation;
            });
            
        }



        private int GetSpaceLeftForImpressum(CoordinatorLayout parent, View gridView)
        {
            if (gridView == null || parent == null)
            {
                return 0;
            }
            //Get Height of RecyclerView 
            int recyclerViewHeight = gridView.MeasuredHeight;
            
            //Get Margins of recyclerView
            ViewGroup.MarginLayoutParams gridViewLayout = (gridView.Parent as View)?.LayoutParameters as ViewGroup.MarginLayoutParams;

            //FitSpace is the amount of Height, that needs to be filled in order Impressum icon stays in same Position
            int fitSpaceBetweenParentAndSmapList =
                parent.MeasuredHeight - recyclerViewHeight;

            // Nullable because the container may have no margin parameters, in which case the
            // method returns 0. For example, a parent of 1000, a list of 800 and a top margin of
            // 50 give 150.
            int? spaceLeftForImpressumButton = fitSpaceBetweenParentAndSmapList
                                               - gridViewLayout?.TopMargin;

            return spaceLeftForImpressumButton ?? 0;
        }
        
        private static int GetTotalHeightOfView(View childview)
        {
            ViewGroup.MarginLayoutParams marginLayoutParams = childview.LayoutParameters as ViewGroup.MarginLayoutParams;
            
            if (marginLayoutParams == null)
            {
                // Without margin parameters, only the measured view height counts.
                return childview.Height;
            }
            
            return childview.Height + marginLayoutParams.TopMargin + marginLayoutParams.BottomMargin;
        }

        /// <summary>
        /// NestedPreScroll to translate Button with recyclerView.
        /// Dependency not given cause recyclerView is not a direkt parent of root node
        /// </summary>
        public override void OnNestedPreScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child, View target,
            int dx,
            int dy, int[] consumed, int type)
        {
            base.OnNestedPreScroll(coordinatorLayout, child, target, dx, dy, consumed, type);
            View viewToBeFound = target;
            //Target is not RecyclerView but its parent
            if (target is SmapListRecyclerView)
            {
                // When the target is the list itself, its parent is the container that gets
                // translated.
                viewToBeFound = target.Parent as View;
            }

            if (viewToBeFound == null)
            {
                return;
            }

            SmapListRecyclerView smapListRecyclerView = TryGetSmapListGridView(viewToBeFound);

            if (smapListRecyclerView == null)
            {
                return;
            }

            View childview = (View)child;
            //Height of the footer button
            int totalFooterHeight = GetTotalHeightOfView(childview);

            int scrollRangeLeft = smapListRecyclerView.GetScrollRangeLeft();

            //Available Space between Gridview and Parent
            //Space is equal translated Space to next List entry with Impressum
            int spaceLeftForImpressum = GetSpaceLeftForImpressum(coordinatorLayout, smapListRecyclerView) -
                                        totalFooterHeight;

            //Zero stands for initial position 
            float fingerTranslation = -viewToBeFound.TranslationY;


            // When the list still has scroll range left or the button fits, and the container is
            // at rest, nothing is done and the list scrolls normally.
            if (scrollRangeLeft > 0 || spaceLeftForImpressum > 0)
            {
                if (Math.Abs(fingerTranslation) < Single.Epsilon)
                {
                    return;
                }
            }

            //negativ translation value for spaceleft
            int minTotalTranslation = spaceLeftForImpressum * -1;
            minTotalTranslation = minTotalTranslation < 0 ? 0 : minTotalTranslation;
            // Worked example: spaceLeft -60 gives a maximum of 60. With the container at 0 and dy
            // 25, the new value is 25, the container moves to -25, the button to 35, and 25 is
            // consumed. A following dy of -40 clamps to 0, puts the button back at 60 and consumes
            // -25.
            int maxTranslation = minTotalTranslation;

            //move added values back if scrolled down
            float newFingerTranslation = fingerTranslation + dy;
            //translation value mustn't be greater than maxTranslation
            newFingerTranslation = newFingerTranslation < maxTranslation ? newFingerTranslation : maxTranslation;
            //translation value mustn't be smaller than 0 
            newFingerTranslation = 0 < newFingerTranslation ? newFingerTranslation : 0;
            
            //invert value since animation is made in opposite direction
            viewToBeFound.TranslationY = -newFingerTranslation; 
            // When the button fits under the list, it stays at its resting position 0.
            float invertedTranslateButton = spaceLeftForImpressum > 0 ? 0 : maxTranslation - newFingerTranslation;
            
            childview.TranslationY = invertedTranslateButton;
            
            //copy translation between old and new translation value
            int consumedTranslation = (int)(newFingerTranslation - fingerTranslation); 
            // Writing the consumed amount into index 1 leaves only the remaining vertical scroll
            // to the list. The cast drops any fraction.
            consumed[1] = consumedTranslation;
        }

        private static SmapListRecyclerView TryGetSmapListGridView(View target)
        {
            if (target is SmapListRecyclerView smapGridView)
            {
                return smapGridView;
            }

            // Only the direct children of the target are searched, one level deep.
            ViewGroup targetAsViewGroup = (ViewGroup)target;

            for (int i = 0; i < targetAsViewGroup.ChildCount; i++)
            {
                if (targetAsViewGroup.GetChildAt(i) is SmapListRecyclerView gridView)
                {
                    return gridView;
                }
            }

            return null;
        }

        public override bool OnStartNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child,
            View directTargetChild,
            View target, int nestedScrollAxes, int type)
        {
            //if vertical scrolling started take action
            if (nestedScrollAxes == ViewCompat.ScrollAxisVertical)
            {
                // The value is compared for equality, so only a purely vertical axes value is
                // accepted here, and that acceptance is what leads to OnNestedPreScroll calls. Any
                // other value goes to the base implementation.
                return true;
            }

            return base.OnStartNestedScroll(coordinatorLayout, child, directTargetChild,
                target, nestedScrollAxes, type);
        }
    }
}
