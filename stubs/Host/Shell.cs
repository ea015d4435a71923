// Console host: stands in for the user's hands on the Android views. Reads typed
// commands (from the keyboard or a pipe), acts on the current view model as a tap, a text entry,
// a list tap or the back button would, waits until the app has settled, and prints the current
// view model again.
#nullable enable annotations
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Services;
using GardeLor.App.Core.Shared.Contract;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace GardeLor.Host
{
    public sealed class Shell
    {
        public const string HelpText =
@"Commands (the current view model is the top one, a dialog over it, or an item stepped into):
  help                      this list
  show                      print the current view model again
  run <Command> [arg|#n|List#n]
                            run a command (a tap), with a typed argument or a list item (#n = item n
                            of the first list, List#n = item n of that list)
  set <Property> <value>    set a property (typed text; ""quoted"" strings, null, #n / List#n for an item)
  step <List> <n> | step <n> | step <Property>
                            step into a list item (a brick, an entry, a smap) or a property's object
  back                      step back out of an item (at the top: the back button, as close)
  close                     close the current view model or dialog (the back button / cancel)
  draw <file>               on a drawing pad (signature, sketch, photo annotation): save the file as the
                            drawing, as the pad's Save button does, and close the pad
  link <uri>                open a link as Android hands one to the app (IPlatformLinkHandler.ExecuteUriAsync)
  menu                      open a smap page's drawer menu (IHaveSmapMenuViewModel.InitializeMenuAsync)
  wait [seconds]            wait the seconds, or until the background queue and the view are idle
  quit                      end the host (exit code 0; so does the end of the input)";

        private static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(300);
        private static readonly TimeSpan MaxSettle = TimeSpan.FromSeconds(20);

        private readonly TextPresenter presenter;
        private readonly List<(string Label, object Item)> steps = new();
        private object? stepsBase;

        public Shell(TextPresenter presenter)
        {
            this.presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
        }

        private MvxNavigationService Navigation => presenter.Navigation;

        /// <summary>The dialog on top, else the top of the navigation stack.</summary>
        private object? Base => (object?)presenter.TopDialog?.ViewModel ?? Navigation.Top;

        private object? Current
        {
            get
            {
                var b = Base;
                if (!ReferenceEquals(b, stepsBase)) steps.Clear();
                return steps.Count > 0 ? steps[steps.Count - 1].Item : b;
            }
        }

        /// <summary>Reads and runs commands until quit or the end of the input; returns the exit code.</summary>
        public async Task<int> RunAsync()
        {
            while (true)
            {
                Out.Write("> ");
                var line = await ConsoleInput.ReadCommandAsync();
                if (line == null)
                {
                    Out.Line();
                    Out.Notice("end of input");
                    return 0;
                }
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal)) continue;
                var space = line.IndexOf(' ');
                var verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
                var rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
                try
                {
                    switch (verb)
                    {
                        case "help":
                        case "?":
                            Out.Line(HelpText);
                            continue;
                        case "quit":
                        case "exit":
                            return 0;
                        case "show":
                            break;
                        case "run":
                            await RunCommandAsync(rest);
                            break;
                        case "set":
                            await SetAsync(rest);
                            break;
                        case "step":
                            Step(rest);
                            break;
                        case "back":
                            if (!ReferenceEquals(Base, stepsBase) || steps.Count == 0)
                                await CloseAsync();
                            else
                                steps.RemoveAt(steps.Count - 1);
                            break;
                        case "close":
                            await CloseAsync();
                            break;
                        case "link":
                            await LinkAsync(rest);
                            break;
                        case "draw":
                            await DrawAsync(rest);
                            break;
                        case "wait":
                            await WaitAsync(rest);
                            break;
                        case "menu":
                            // As 010's BaseDrawerFragment: the drawer shows SmapMenuViewModel, loaded through the page.
                            var page = Navigation.Top as IHaveSmapMenuViewModel ?? throw new InvalidOperationException("no drawer menu here");
                            await SettleAsync(page.InitializeMenuAsync(), "menu");
                            break;
                        default:
                            Out.Line("unknown command '" + verb + "'; type help");
                            continue;
                    }
                }
                catch (Exception e)
                {
                    Out.Line("(" + e.GetType().Name + ": " + e.Message + ")");
                }
                Print();
            }
        }

        /// <summary>Prints the current view model (the start of the view stack, dialogs and steps as a heading).</summary>
        public void Print()
        {
            var current = Current;
            if (current == null)
            {
                Out.Line("== (no view) ==");
                return;
            }
            var stack = Navigation.Stack.Select(ViewText.TypeName)
                .Concat(presenter.Dialogs.Select(d => "(dialog) " + ViewText.TypeName(d.ViewModel)))
                .Concat(steps.Select(s => s.Label));
            var b = Base;
            if (b != null)
            {
                presenter.SubscribeInteractions(b);
                foreach (var p in ViewText.Properties(b))
                {
                    if (!ViewText.TryGet(p, b, out var v, out _) || !ViewText.IsList(v) || ViewText.IsSimple(p.PropertyType)) continue;
                    foreach (var item in ViewText.Items(v!))
                        if (item is INotifyPropertyChanged) presenter.SubscribeInteractions(item);
                }
            }
            foreach (var step in steps) presenter.SubscribeInteractions(step.Item);
            Out.Line(ViewText.Render(current, string.Join(" > ", stack) + (steps.Count > 0 ? "  [" + ViewText.TypeName(current) + "]" : string.Empty)));
        }

        /// <summary>Waits until the app is still: the task done (or the view changed), no dialog waiting, the view loaded, nothing new for a moment.</summary>
        public async Task SettleAsync(Task? task = null, string? what = null, bool waitForQueue = false, TimeSpan? max = null)
        {
            // A device has no such wait. The host polls every 50 ms until nothing changes for 300
            // ms or the limit passes (20 s by default, 60 s for wait), and reports a task that
            // ends later.
            var limit = max ?? MaxSettle;
            var clock = Stopwatch.StartNew();
            var watched = Base as INotifyPropertyChanged;
            PropertyChangedEventHandler onChange = (_, _) => presenter.Touch();
            if (watched != null) watched.PropertyChanged += onChange;
            try
            {
                var last = Marker();
                var quietSince = clock.Elapsed;
                var changed = false;
                while (clock.Elapsed < limit)
                {
                    if (task != null && !task.IsCompleted) await Task.WhenAny(task, Task.Delay(50));
                    else await Task.Delay(50);

                    var now = Marker();
                    if (now != last || ConsoleInput.DialogWaiting)
                    {
                        last = now;
                        changed = true;
                        quietSince = clock.Elapsed;
                        continue;
                    }
                    if (Navigation.Top is MvxViewModel top && top.InitializeTask is { IsCompleted: false })
                    {
                        quietSince = clock.Elapsed;
                        continue;
                    }
                    if (waitForQueue && QueueIsRunning())
                    {
                        quietSince = clock.Elapsed;
                        continue;
                    }
                    var done = task == null || task.IsCompleted;
                    if (clock.Elapsed - quietSince >= Quiet && (done || changed)) break;
                }
            }
            finally
            {
                if (watched != null) watched.PropertyChanged -= onChange;
            }

            if (task != null)
            {
                if (task.IsCompleted) Report(task, what, false);
                else
                {
                    Out.Notice((what ?? "it") + " still running");
                    _ = task.ContinueWith(t => Report(t, what, true), TaskScheduler.Default);
                }
            }
        }

        private long Marker() => presenter.Activity + ((long)ConsoleUserDialogs.Shown << 20) + ((long)ConsoleInput.DialogAnswers << 40);

        private static bool QueueIsRunning()
        {
            try
            {
                return Mvx.IoCProvider.TryResolve<IQueueRunner>(out var runner) && runner.IsRunning;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void Report(Task task, string? what, bool late)
        {
            if (task.IsFaulted)
            {
                var e = task.Exception!.InnerExceptions.Count == 1 ? task.Exception.InnerException! : task.Exception;
                Out.Notice((what ?? "it") + " failed: " + e.GetType().Name + ": " + e.Message);
                Out.Log((what ?? "task") + " failed: " + e);
            }
            else if (task.IsCanceled)
            {
                Out.Notice((what ?? "it") + " cancelled");
            }
            else if (late)
            {
                Out.Notice((what ?? "it") + " finished");
            }
        }

        private async Task RunCommandAsync(string rest)
        {
            var current = Current ?? throw new InvalidOperationException("no view");
            var (name, argText) = Split(rest);
            if (name.Length == 0) throw new ArgumentException("run <Command> [arg]");
            var property = ViewText.FindProperty(current, name)
                           ?? throw new ArgumentException("no command " + name + " on " + ViewText.TypeName(current));
            if (!ViewText.TryGet(property, current, out var value, out var error))
                throw new InvalidOperationException(property.Name + ": " + error);
            if (value is not ICommand command)
                throw new ArgumentException(property.Name + " is not a command");

            object? argument = null;
            if (argText.Length > 0)
            {
                argument = TryItem(current, argText, out var item)
                    ? item
                    : IsItemReference(argText)
                        ? throw new ArgumentException("no item " + argText)
                        : ViewText.Parse(argText, ViewText.CommandParameterType(command) ?? typeof(string));
            }

            bool canRun;
            try
            {
                canRun = command.CanExecute(argument);
            }
            catch (Exception e)
            {
                throw new InvalidOperationException(property.Name + " cannot tell whether it can run: " + e.GetType().Name + ": " + e.Message);
            }
            if (!canRun)
            {
                Out.Line("(" + property.Name + " cannot run now)");
                return;
            }

            Task task;
            try
            {
                task = Execute(command, argument);
            }
            catch (Exception e)
            {
                task = Task.FromException(e is TargetInvocationException { InnerException: { } inner } ? inner : e);
            }
            await SettleAsync(task, property.Name);
        }

        /// <summary>Awaitable commands (ExecuteAsync) are awaited; others are executed as a view's binding does.</summary>
        private static Task Execute(ICommand command, object? argument)
        {
            var withArgument = command.GetType().GetMethod("ExecuteAsync", new[] { typeof(object) });
            if (withArgument != null && typeof(Task).IsAssignableFrom(withArgument.ReturnType))
                return (Task)withArgument.Invoke(command, new[] { argument })!;
            if (argument == null)
            {
                var plain = command.GetType().GetMethod("ExecuteAsync", Type.EmptyTypes);
                if (plain != null && typeof(Task).IsAssignableFrom(plain.ReturnType))
                    return (Task)plain.Invoke(command, null)!;
            }
            // A view's binding also only calls Execute, so only an exception thrown synchronously
            // here is reported as this command's failure.
            command.Execute(argument);
            return Task.CompletedTask;
        }

        private async Task SetAsync(string rest)
        {
            var current = Current ?? throw new InvalidOperationException("no view");
            var (name, valueText) = Split(rest);
            if (name.Length == 0) throw new ArgumentException("set <Property> <value>");
            var property = ViewText.FindProperty(current, name)
                           ?? throw new ArgumentException("no property " + name + " on " + ViewText.TypeName(current));
            if (property.SetMethod?.IsPublic != true)
                throw new ArgumentException(property.Name + " cannot be set");
            var value = TryItem(current, valueText, out var item)
                ? item
                : IsItemReference(valueText) && !ViewText.IsSimple(property.PropertyType)
                    ? throw new ArgumentException("no item " + valueText)
                    : ViewText.Parse(valueText, property.PropertyType);
            try
            {
                property.SetValue(current, value);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                throw e.InnerException;
            }
            await SettleAsync(null, "set " + property.Name);
        }

        private void Step(string rest)
        {
            var current = Current ?? throw new InvalidOperationException("no view");
            var (first, second) = Split(rest);
            if (first.Length == 0) throw new ArgumentException("step <List> <n> | step <n> | step <Property>");

            object? target;
            string label;
            if (second.Length > 0)
            {
                if (!TryItem(current, first + "#" + second.TrimStart('#'), out target))
                    throw new ArgumentException("no item " + second + " in " + first);
                label = first + "#" + second.TrimStart('#');
            }
            else if (int.TryParse(first.TrimStart('#'), out var number))
            {
                if (!TryItem(current, "#" + number, out target)) throw new ArgumentException("no item " + number);
                label = FirstListName(current) + "#" + number;
            }
            else if (first.Contains('#'))
            {
                if (!TryItem(current, first, out target)) throw new ArgumentException("no item " + first);
                label = first;
            }
            else
            {
                var property = ViewText.FindProperty(current, first)
                               ?? throw new ArgumentException("no property " + first + " on " + ViewText.TypeName(current));
                if (!ViewText.TryGet(property, current, out target, out var error)) throw new InvalidOperationException(error);
                if (target == null || ViewText.IsSimple(target.GetType()))
                    throw new ArgumentException(property.Name + " is " + ViewText.Format(target) + ", nothing to step into");
                label = property.Name;
            }

            if (target == null) throw new ArgumentException("the item is null");
            if (!ReferenceEquals(Base, stepsBase))
            {
                steps.Clear();
                stepsBase = Base;
            }
            steps.Add((label, target));
        }

        /// <summary>"#n" (item n of the first non-empty list) or "List#n" (item n of that list), 1-based.</summary>
        private static bool TryItem(object owner, string text, out object? item)
        {
            item = null;
            var hash = text.IndexOf('#');
            if (hash < 0 || !int.TryParse(text.Substring(hash + 1), out var n) || n < 1) return false;
            var listName = text.Substring(0, hash);
            List<object?>? items = null;
            if (listName.Length == 0)
            {
                foreach (var p in ViewText.Properties(owner))
                {
                    if (ViewText.IsSimple(p.PropertyType) || !ViewText.TryGet(p, owner, out var v, out _) || !ViewText.IsList(v)) continue;
                    var list = ViewText.Items(v!);
                    if (list.Count == 0) continue;
                    items = list;
                    break;
                }
            }
            else
            {
                var p = ViewText.FindProperty(owner, listName);
                if (p != null && ViewText.TryGet(p, owner, out var v, out _) && ViewText.IsList(v)) items = ViewText.Items(v!);
            }
            if (items == null || n > items.Count) return false;
            item = items[n - 1];
            return true;
        }

        /// <summary>"#n" or "List#n".</summary>
        private static bool IsItemReference(string text)
        {
            var hash = text.IndexOf('#');
            return hash >= 0 && !text.Substring(0, hash).Contains(' ') && int.TryParse(text.Substring(hash + 1), out _);
        }

        private static string FirstListName(object owner)
        {
            foreach (var p in ViewText.Properties(owner))
                if (!ViewText.IsSimple(p.PropertyType) && ViewText.TryGet(p, owner, out var v, out _) && ViewText.IsList(v) && ViewText.Items(v!).Count > 0)
                    return p.Name;
            return string.Empty;
        }

        /// <summary>
        /// As the back button / a dialog's cancel: a dialog is dismissed; a view model closes through its
        /// go-back action if it has one, else CloseView, else the navigation service.
        /// </summary>
        private async Task CloseAsync()
        {
            steps.Clear();
            var dialog = presenter.TopDialog;
            if (dialog != null)
            {
                presenter.Dismiss(dialog);
                await SettleAsync(null, "close");
                return;
            }
            var top = Navigation.Top ?? throw new InvalidOperationException("no view");
            Task task;
            try
            {
                switch (top)
                {
                    case IHasAsyncGoBackAction goBackAsync:
                        task = goBackAsync.ExecuteGoBackActionAsync();
                        break;
                    case IHasGoBackAction goBack:
                        goBack.ExecuteGoBackAction();
                        task = Task.CompletedTask;
                        break;
                    case IClosableViewModel closable:
                        closable.CloseView();
                        task = Task.CompletedTask;
                        break;
                    default:
                        task = Navigation.Close(top);
                        break;
                }
            }
            catch (Exception e)
            {
                task = Task.FromException(e);
            }
            await SettleAsync(task, "close " + ViewText.TypeName(top));
        }

        /// <summary>
        /// As 010's drawing pads (AbstractSimpleDrawingPadActivity.OnSave): the drawing (here the file's bytes) goes to
        /// the view model's Save…Async(Stream) (SaveSignatureAsync, SaveSketchAsync, SaveAnnotatedPictureAsync), then the pad finishes.
        /// </summary>
        private async Task DrawAsync(string rest)
        {
            var top = Navigation.Top ?? throw new InvalidOperationException("no view");
            var path = rest.Trim('"');
            if (path.Length == 0) throw new ArgumentException("draw <file>");
            var save = top.GetType().GetMethods().FirstOrDefault(m => m.Name.StartsWith("Save", StringComparison.Ordinal)
                           && m.Name.EndsWith("Async", StringComparison.Ordinal) && m.GetParameters().Length == 1
                           && m.GetParameters()[0].ParameterType == typeof(System.IO.Stream))
                       ?? throw new ArgumentException(ViewText.TypeName(top) + " is not a drawing pad");
            async Task SaveAndFinishAsync()
            {
                await using var stream = new System.IO.MemoryStream(await System.IO.File.ReadAllBytesAsync(path));
                await (Task)save.Invoke(top, new object[] { stream })!;
                await Navigation.Close((IMvxViewModel)top);
            }
            Task task;
            try
            {
                task = SaveAndFinishAsync();
            }
            catch (Exception e)
            {
                task = Task.FromException(e is TargetInvocationException { InnerException: { } inner } ? inner : e);
            }
            await SettleAsync(task, "draw");
        }

        private async Task LinkAsync(string rest)
        {
            if (rest.Length == 0) throw new ArgumentException("link <uri>");
            var uri = new Uri(rest.Trim('"'), UriKind.Absolute);
            var handler = Mvx.IoCProvider.Resolve<IPlatformLinkHandler>();
            Task task;
            try
            {
                task = handler.ExecuteUriAsync(uri);
            }
            catch (Exception e)
            {
                task = Task.FromException(e);
            }
            await SettleAsync(task, "link");
        }

        private async Task WaitAsync(string rest)
        {
            if (rest.Length > 0)
            {
                var seconds = double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture);
                await Task.Delay(TimeSpan.FromSeconds(seconds));
                await SettleAsync();
                return;
            }
            await SettleAsync(null, null, true, TimeSpan.FromSeconds(60));
        }

        private static (string Head, string Tail) Split(string text)
        {
            text = text.Trim();
            var space = text.IndexOf(' ');
            return space < 0 ? (text, string.Empty) : (text.Substring(0, space), text.Substring(space + 1).Trim());
        }
    }
}
