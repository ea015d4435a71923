/*
 * Backs a rename dialog. DraftName starts as the current title, and ValidationErrorText derives an
 * error message from it. RenameRecordCommand is enabled only when the draft is non-blank, at most
 * 25 characters long and different from the original title. Renaming first closes the dialog
 * through CloseInteraction and then passes the new title to the caller's callback, while Cancel
 * only closes. The DependsOn attributes chain the derived properties to DraftName so bindings
 * re-evaluate when the draft changes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel.RenameRecordDialog
{
    public class RenameRecordViewModel : MvxViewModel
    {
        private readonly Func<string, Task> newRecordTitleCallback;
        /// <summary>
        /// A 25-character draft passes, while a 26-character draft gets the too-long message, which
        /// is formatted with this number.
        /// </summary>
        private const int DraftTitleMaxLength = 25;
        private AdvancedCommand? cancelCommand;
        private string draftName;
        private AdvancedAsyncCommand? renameRecordCommand;
        private readonly string oldRecordTitle;

        public RenameRecordViewModel(string recordTitle, Func<string, Task> newRecordTitleCallback)
        {
            if (newRecordTitleCallback is null)
            {
                throw new ArgumentNullException(nameof(newRecordTitleCallback));
            }

            this.CloseInteraction = new MvxInteraction();
            this.newRecordTitleCallback = newRecordTitleCallback;
            // Draft and old title start equal, so the rename command stays disabled until the user
            // changes the text.
            this.draftName = recordTitle;
            this.oldRecordTitle = recordTitle;
        }

        public AdvancedCommand CancelCommand => cancelCommand ??
                                                (cancelCommand = new AdvancedCommand(AppResources.RenameRecordDialog_Cancel, Close));

        public MvxInteraction CloseInteraction { get; }


        public string DraftName
        {
            get => draftName;
            set => SetProperty(ref draftName, value);
        }

        [DependsOn(nameof(ValidationErrorText))]
        public bool HasValidationErrorText => !ValidationErrorText.IsNullOrWhiteSpace();

        [DependsOn(nameof(DraftName))]
        [DependsOn(nameof(HasValidationErrorText))]
        public AdvancedAsyncCommand RenameRecordCommand => renameRecordCommand ??
                                                          (renameRecordCommand = new AdvancedAsyncCommand(
                                                              AppResources.RenameRecordDialog_OK,
                                                              RenameRecordAsync,
                                                              CanExecuteRenaming));

        [MemberNotNullWhen(true, nameof(DraftName))]
        private bool CanExecuteRenaming()
        {
            // The comparison uses string inequality, which is ordinal and case-sensitive. With an
            // old title of "Plot A", the draft "Plot A" gives false, and both "plot a" and "Plot
            // B" give true.
            return !HasValidationErrorText
                   && !DraftName.IsNullOrWhiteSpace()
                   && DraftName!=oldRecordTitle;
        }

        public string Title => AppResources.RenameRecordDialog_Title;

        [DependsOn(nameof(DraftName))]
        public string? ValidationErrorText
        {
            get
            {
                // The blank check comes first, so a null draft returns the empty-name message and
                // never reaches the Length check below.
                if (DraftName.IsNullOrWhiteSpace())
                {
                    return AppResources.RenameRecordDialog_ValidationError_Empty;
                }

                if (DraftName.Length > DraftTitleMaxLength)
                {
                    return AppResources.RenameRecordDialog_ValidationError_TooLong
                        .FormatWith(DraftTitleMaxLength);
                }

                return null;
            }
        }

        private void Close()
        {
            CloseInteraction.Raise();
        }

        private async Task RenameRecordAsync()
        {
            // This is checked again so that a direct call with an invalid draft does nothing
            // rather than passing a bad title to the callback.
            if (!CanExecuteRenaming())
            {
                return;
            }

            // The dialog is closed before the callback is awaited, so it disappears even if the
            // callback is slow or throws.
            Close();

            await this.newRecordTitleCallback.Invoke(DraftName);
        }
    }
}
