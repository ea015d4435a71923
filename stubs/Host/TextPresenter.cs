// Console host: stands in for 010's view presenter (SoMvxAppCompatViewPresenter) and
// for the views' handling of MvxInteraction. The navigation stand-in hands each view model to it;
// it notes what is shown and closed, handles the app's presentation hints as the Android
// presenter does, and shows a view model raised through an IMvxInteraction<T> property as the
// Android views show it (a dialog over the current view, closed by the dialog view model's own
// CloseInteraction or by the "close" command).
#nullable enable annotations
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using GardeLor.App.Core.Runtime.MvxPresentationHint;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using GardeLor.App.Core.Shared.MvxPresentationHint;
using MvvmCross.Base;
using MvvmCross.Navigation;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace GardeLor.Host
{
    public sealed class TextPresenter : IMvxViewPresenter
    {
        private readonly object gate = new object();
        private readonly List<DialogFrame> dialogs = new List<DialogFrame>();
        private readonly ConditionalWeakTable<object, object> subscribed = new ConditionalWeakTable<object, object>();
        private int activity;

        public TextPresenter(MvxNavigationService navigation)
        {
            Navigation = navigation ?? throw new ArgumentNullException(nameof(navigation));
        }

        public MvxNavigationService Navigation { get; }

        /// <summary>Grows with every show, close, dialog and interaction (the shell waits for it to stay still).</summary>
        public int Activity => Volatile.Read(ref activity);

        public void Touch() => Interlocked.Increment(ref activity);

        /// <summary>A view model shown as a dialog over the view model that raised it.</summary>
        public sealed class DialogFrame
        {
            public DialogFrame(object viewModel, object owner, string interaction)
            {
                ViewModel = viewModel;
                Owner = owner;
                Interaction = interaction;
            }

            public object ViewModel { get; }
            public object Owner { get; }
            public string Interaction { get; }
        }

        public IReadOnlyList<DialogFrame> Dialogs
        {
            get { lock (gate) return dialogs.ToList(); }
        }

        public DialogFrame? TopDialog
        {
            get { lock (gate) return dialogs.Count == 0 ? null : dialogs[dialogs.Count - 1]; }
        }

        public Task<bool> Show(IMvxViewModel viewModel)
        {
            Touch();
            Out.Notice("shown " + ViewText.TypeName(viewModel));
            SubscribeInteractions(viewModel);
            // As 010's SmapPresenterFragment: a section chosen from the headings scrolls the brick list to it.
            if (viewModel is SmapPresenterViewModel presenterViewModel)
                presenterViewModel.RequestScrollToSection += (_, e) => Out.Notice("scrolled to Bricks#" + (e.SectionIndex + 1));
            // As 010: ListOfSmapsViewModel is a fragment in MainActivity (LaunchMode SingleTask, no back stack), so showing
            // it finishes every activity above MainActivity and replaces the list fragment shown before.
            if (viewModel is ListOfSmapsViewModel)
                return CloseBelowAsync(viewModel);
            // The drawer (SmapMenuFragment) closes when one of its entries opens a page.
            var stack = Navigation.Stack;
            if (stack.Count > 1 && stack[stack.Count - 2] is SmapMenuViewModel menu && viewModel is not SmapMenuViewModel)
                return Navigation.Close(menu);
            return Task.FromResult(true);
        }

        private async Task<bool> CloseBelowAsync(IMvxViewModel viewModel)
        {
            foreach (var below in Navigation.Stack.Where(vm => !ReferenceEquals(vm, viewModel)).Reverse())
                await Navigation.Close(below).ConfigureAwait(false);
            return true;
        }

        public Task<bool> Close(IMvxViewModel viewModel)
        {
            Touch();
            List<DialogFrame> owned;
            lock (gate)
            {
                owned = dialogs.Where(d => ReferenceEquals(d.Owner, viewModel)).ToList();
            }
            foreach (var dialog in owned) Dismiss(dialog);
            Out.Notice("closed " + ViewText.TypeName(viewModel));
            return Task.FromResult(true);
        }

        /// <summary>
        /// As 010's presenter: closing a smap shows the list of smaps (everything above it closes);
        /// the data-set hint closes the data-set detail and search views on top. Other hints are not known.
        /// </summary>
        public async Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            Touch();
            if (hint is CloseSmapPresentationHint)
            {
                await Navigation.CloseWhile(vm => vm is not ListOfSmapsViewModel).ConfigureAwait(false);
                if (Navigation.Top is not ListOfSmapsViewModel)
                    return await Navigation.Navigate(typeof(ListOfSmapsViewModel)).ConfigureAwait(false);
                return true;
            }
            if (hint is CloseDataSelectDetailWithSearchPresentationHint)
            {
                await Navigation.CloseWhile(vm => vm is DataSetBrickDetailViewModel || vm is DataSetBrickSearchViewModel).ConfigureAwait(false);
                return true;
            }
            Out.Notice("presentation hint " + ViewText.TypeName(hint) + " not handled");
            return false;
        }

        /// <summary>Subscribes once to each IMvxInteraction property of the object.</summary>
        public void SubscribeInteractions(object owner)
        {
            foreach (var p in ViewText.Properties(owner).Where(p => ViewText.IsInteraction(p.PropertyType)))
            {
                if (!ViewText.TryGet(p, owner, out var value, out _) || value == null) continue;
                lock (gate)
                {
                    if (subscribed.TryGetValue(value, out _)) continue;
                    subscribed.Add(value, owner);
                }
                var name = p.Name;
                if (value is IMvxInteraction plain)
                    plain.Requested += (_, _) => OnInteraction(owner, name);
                foreach (var itf in value.GetType().GetInterfaces()
                             .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IMvxInteraction<>)))
                {
                    typeof(TextPresenter).GetMethod(nameof(SubscribeTyped), BindingFlags.NonPublic | BindingFlags.Instance)!
                        .MakeGenericMethod(itf.GetGenericArguments()[0])
                        .Invoke(this, new[] { value, owner, name });
                }
            }
        }

        private void SubscribeTyped<T>(IMvxInteraction<T> interaction, object owner, string name)
        {
            interaction.Requested += (_, e) => OnInteraction(owner, name, e.Value);
        }

        /// <summary>A raised view model is shown as a dialog; any other value is printed.</summary>
        private void OnInteraction<T>(object owner, string name, T value)
        {
            Touch();
            if (value is INotifyPropertyChanged viewModel)
            {
                var frame = new DialogFrame(viewModel, owner, name);
                lock (gate) dialogs.Add(frame);
                Out.Notice("dialog " + ViewText.TypeName(viewModel) + " (" + ViewText.TypeName(owner) + "." + name + ")");
                if (viewModel is IMvxViewModel mvx)
                {
                    mvx.ViewCreated();
                    mvx.ViewAppearing();
                    mvx.ViewAppeared();
                }
                SubscribeInteractions(viewModel);
                return;
            }
            Out.Notice(ViewText.TypeName(owner) + "." + name + ": " + ViewText.Summary(value));
        }

        /// <summary>A plain interaction of a dialog's view model dismisses that dialog (its CloseInteraction).</summary>
        private void OnInteraction(object owner, string name)
        {
            Touch();
            DialogFrame? frame;
            lock (gate) frame = dialogs.LastOrDefault(d => ReferenceEquals(d.ViewModel, owner));
            if (frame != null)
            {
                Dismiss(frame);
                return;
            }
            Out.Notice(ViewText.TypeName(owner) + "." + name + " raised");
        }

        public void Dismiss(DialogFrame frame)
        {
            Touch();
            lock (gate)
            {
                if (!dialogs.Remove(frame)) return;
            }
            if (frame.ViewModel is IMvxViewModel mvx)
            {
                mvx.ViewDisappearing();
                mvx.ViewDisappeared();
                mvx.ViewDestroy(true);
            }
            Out.Notice("dialog closed " + ViewText.TypeName(frame.ViewModel));
        }
    }
}
