/*
 * Summarises the report mails of a module by walking its pages' sections and gathering active
 * child modules recursively. Only the mail modules among them are kept. Modules that have
 * recipients become detail entries, and the final entry is flagged. Count sums the recipients of
 * every gathered mail module. Each detail entry copies its module's subject and body and joins the
 * module's recipients into one string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Services;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel.RecordTransmissionChooser
{
    public class SendReportSummaryViewModel : MvxViewModel, ISendReportSummaryViewModel
    {
        public SendReportSummaryViewModel(ISmapModule smapModule)
        {
            if (smapModule == null) throw new ArgumentNullException(nameof(smapModule));

            List<ISendReportMailBrickModule> allSendReportMailBrickModules = smapModule.SmapPages
                .SelectMany(x => x.Sections)
                .GetChildModulesRecursive(x => x.IsActive)
                .OfType<ISendReportMailBrickModule>()
                .ToList();

            // Modules without recipients are left out of Emails but add 0 to Count, so Count
            // matches the listed entries.
            this.Emails = allSendReportMailBrickModules
                .Where(x => x.Recipients.Any())
                .Select(x => new SendReportDetailViewModel(x))
                .ToList()
                .AsReadOnly();

            // If no module has recipients, Emails is empty and nothing is flagged.
            var lastItem = Emails.LastOrDefault();
            if (lastItem != null)
                lastItem.IsLastItem = true;

            // For example, modules with 2, 0 and 1 recipients give a Count of 3.
            this.Count = allSendReportMailBrickModules.Select(x => x.Recipients.Count).Sum();
        }

        public string Title => AppResources.SendReportSummary_Title.FormatWith(this.Count);

        public IReadOnlyCollection<SendReportDetailViewModel> Emails { get; }

        public int Count { get; }
    }

    public class SendReportDetailViewModel
    {
        public SendReportDetailViewModel(ISendReportMailBrickModule module)
        {
            if (module == null) throw new ArgumentNullException(nameof(module));

            // Two recipients a and b become "a;" followed by a newline and "b", with no trailing
            // separator.
            Recipients = string.Join($";{Environment.NewLine}", module.Recipients);
            Subject = module.Subject;
            Body = module.Body;
        }

        /// <summary>
        /// Settable so the summary can flag only its final entry after building the list.
        /// </summary>
        public bool IsLastItem { get; set; }

        public string RecipientsTitle => AppResources.SendReportDetail_RecipientsTitle;

        public string Recipients { get; }

        public string SubjectTitle => AppResources.SendReportDetail_SubjectTitle;

        public string Subject { get; }

        public string BodyTitle => AppResources.SendReportDetail_BodyTitle;

        public string Body { get; }
    }
}
