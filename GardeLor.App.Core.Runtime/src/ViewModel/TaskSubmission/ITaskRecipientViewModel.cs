/*
 * Task recipient field that combines header and footer binding with a selection flag, preview
 * text, value, the chosen recipient and a command to open recipient selection.
 */
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using GardeLor.App.Core.Shared.Command;

namespace GardeLor.App.Core.Runtime.ViewModel.TaskSubmission
{
    public interface ITaskRecipientViewModel
        : IHeaderBindingViewModel, IFooterBindingViewModel
    {
        bool HasSelection { get; }

        AsyncCommand OpenRecipientSelectionCommand { get; }

        string PreviewText { get; }

        string Value { get; }

        TaskRecipient Recipient { get; }
    }
}
