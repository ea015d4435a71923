using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Shared.Command
{
    public class AdvancedAsyncCommand : AsyncCommand, System.ComponentModel.INotifyPropertyChanged
    {
        public AdvancedAsyncCommand(string title, Func<Task> execute, Func<bool> canExecute = null) : base(execute, canExecute)
        {
            // Title is required because views bind to it directly; null is rejected here instead
            // of surfacing later as an empty label.
            this.Title = title ?? throw new ArgumentNullException(nameof(title));
            // Relays the base CanExecuteChanged event as a PropertyChanged for IsEnabled, so
            // bindings that only watch properties also refresh.
            base.CanExecuteChanged += OnCanExecuteChanged;
        }

        public string Title { get; }

        /// <summary>
        /// Evaluated on every read with a null parameter, so it reflects canExecute only after
        /// CanExecuteChanged has been raised.
        /// </summary>
        public bool IsEnabled => base.CanExecute();

        //Because MvvmCross/Base MvxCommand uses events instead of interfaces to propagate changes and also the INotifyPropertyChanged interface
        // isn't implemented in that library, we need to do it on our own here, that's it.
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        void OnCanExecuteChanged(object sender, EventArgs args)
        {
            this.OnPropertyChanged(nameof(this.IsEnabled));
        }
    }
}
