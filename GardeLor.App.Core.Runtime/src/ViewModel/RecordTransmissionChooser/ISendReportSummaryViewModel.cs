/*
 * Summary of a send report: a title, a count and the email detail entries.
 */
using System.Collections.Generic;

namespace GardeLor.App.Core.Runtime.ViewModel.RecordTransmissionChooser
{
    public interface ISendReportSummaryViewModel
    {
        string Title { get; }
        IReadOnlyCollection<SendReportDetailViewModel> Emails { get; }
        int Count { get; }
    }
}
