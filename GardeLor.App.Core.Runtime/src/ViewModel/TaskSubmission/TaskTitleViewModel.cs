/*
 * Edits a task title entered on task submission and validates it against a limit of 25 characters,
 * reporting no error and not counting as required while read-only. While IsReadOnly is set, the
 * Value setter passes the current value to SetProperty, so assignments are ignored without raising
 * a change.
 */
using GardeLor.App.Core.Runtime.Attributes;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Localization;
using MvvmCross.ViewModels;

namespace GardeLor.App.Core.Runtime.ViewModel.TaskSubmission
{
    public class TaskTitleViewModel
        : MvxNotifyPropertyChanged, IHeaderBindingViewModel, IValidatedViewModel, IFooterBindingViewModel
    {
        private string value;
        private bool isReadOnly;

        private const int  TaskTitleMaxLength = 25;

        public string Header => AppResources.TaskSubmission_TaskTitle_Header;

        public string HeaderHint => null;

        public bool IsReadOnly
        {
            get => isReadOnly;
            internal set => SetProperty(ref isReadOnly, value);
        }

        public string Value
        {
            get => value;
            set => SetProperty(ref this.value, IsReadOnly ? this.value : value);
        }

        [DependsOn(nameof(Value))]
        [DependsOn(nameof(IsReadOnly))]
        public string ValidationErrorText
            => IsReadOnly ? null :
               Value.IsNullOrWhiteSpace() ? AppResources.TaskSubmission_TaskTitle_ValidationError_Empty :
               Value.Length > TaskTitleMaxLength ? AppResources.TaskSubmission_TaskTitle_ValidationError_TooLong.FormatWith(TaskTitleMaxLength) :
               null;

        [DependsOn(nameof(ValidationErrorText))]
        public bool HasValidationErrorText => !ValidationErrorText.IsNullOrWhiteSpace();

        [DependsOn(nameof(HasValidationErrorText))]
        public bool HasValidationErrors => HasValidationErrorText;

        public bool HasCalculation => false;

        public bool HasDataBinding => false;

        public bool HasDefaultValue => false;

        public bool IsCalculationActive => false;

        [DependsOn(nameof(IsReadOnly))]
        public bool IsRequired => !IsReadOnly;
    }
}
