/*
 * Backs the required recipient field of a task submission form. The caller supplies a function
 * that runs the recipient selection flow. The field's email value comes from the chosen recipient.
 * Validation errors stay hidden until that flow has run once. After that, an empty selection
 * surfaces an error text. Fixed flags describe the field as required, with no calculation, data
 * binding or default value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.Ensure;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel.TaskSubmission
{
    public class TaskRecipientViewModel : MvxNotifyPropertyChanged,
        ITaskRecipientViewModel
    {
        private AsyncCommand openRecipientSelectionCommand;
        /// <summary>
        /// Starts true so a fresh, still empty field does not show an error before the user has
        /// tried to pick a recipient.
        /// </summary>
        private bool suppressError;
        private TaskRecipient recipient;
        private readonly Func<Task<TaskRecipient>> getRecipientFunc;

        public TaskRecipientViewModel(Func<Task<TaskRecipient>> getRecipientFunc)
        {
            this.suppressError = true;
            this.getRecipientFunc = getRecipientFunc.EnsureNotNull(nameof(getRecipientFunc));
        }

        private bool SuppressError
        {
            get => this.suppressError;
            set => this.SetProperty(ref this.suppressError, value, nameof(this.SuppressError));
        }

        /// <summary>
        /// Example: the user opens the selection and cancels with nothing chosen. SuppressError is
        /// then false and Value is null, so this becomes true.
        /// </summary>
        [Attributes.DependsOn.DependsOn(nameof(Value))]
        [Attributes.DependsOn.DependsOn(nameof(SuppressError))]
        public bool HasValidationErrors => !this.SuppressError && this.Value.IsNullOrWhiteSpace();

        [Attributes.DependsOn.DependsOn(nameof(HasValidationErrors))]
        public string ValidationErrorText => this.HasValidationErrors ? AppResources.TaskSubmission_TaskRecipient_ValidationError : null;

        [Attributes.DependsOn.DependsOn(nameof(ValidationErrorText))]
        public bool HasValidationErrorText => !this.ValidationErrorText.IsNullOrWhiteSpace();

        /// <summary>
        /// Created lazily on first access and reused afterwards, so every binding gets the same
        /// command instance.
        /// </summary>
        public AsyncCommand OpenRecipientSelectionCommand =>
            this.openRecipientSelectionCommand ?? (this.openRecipientSelectionCommand = new AsyncCommand(this.NavigateToRecipientSelectionAsync));

        public TaskRecipient Recipient
        {
            get => this.recipient;
            private set => this.SetProperty(ref this.recipient, value, nameof(this.Recipient));
        }

        /// <summary>
        /// Null when no recipient has been picked, or when the picked recipient has no email.
        /// </summary>
        [Attributes.DependsOn.DependsOn(nameof(Recipient))]
        public string Value => this.Recipient?.Email;

        [Attributes.DependsOn.DependsOn(nameof(Value))]
        public bool HasSelection => !this.Value.IsNullOrWhiteSpace();

        public string Header => AppResources.TaskSubmission_TaskRecipient_Header;

        public string HeaderHint { get; }

        public bool IsRequired => true;

        public bool HasCalculation => false;

        public bool HasDataBinding => false;

        public bool HasDefaultValue => false;

        public bool IsCalculationActive => false;

        public string PreviewText => AppResources.TaskSubmission_TaskRecipient_Placeholder;

        /// <summary>
        /// Runs the caller's selection flow and keeps the previous recipient when the flow yields
        /// null.
        /// </summary>
        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        private async Task NavigateToRecipientSelectionAsync()
        {
            var taskRecipient = await this.getRecipientFunc();
            if (taskRecipient != null)
            {
                this.Recipient = taskRecipient;
            }

            // Set even when nothing was chosen, so leaving the selection without a recipient turns
            // on validation for an empty field.
            this.SuppressError = false;
        }
    }
}
