/*
 * Builds the title of a new data record from the app's form page label followed by the record's
 * local date and time, capped at MaxRecordTitleLength characters. The public method checks its
 * argument and then calls the private async method. That method loads the app definition through
 * the package repo and formats the instant in the current culture and the local time zone. It then
 * cuts only the label to fit.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using NodaTime;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Repo.Storage.Repo.DataRecord
{
    [ServiceAttribute(typeof(IDataRecordTitleGenerator), ServiceBehaviour.Singleton, ServiceScope.Every)]
    public class DataRecordTitleGenerator : IDataRecordTitleGenerator
    {
        private const int MaxRecordTitleLength = 25;

        private readonly ISmapPackageRepo smapPackageRepo;
        private readonly IRegionalSettings regionalSettings;
        private readonly IDateTimeZoneProvider dateTimeZoneProvider;

        public DataRecordTitleGenerator(
            ISmapPackageRepo smapPackageRepo,
            IRegionalSettings regionalSettings,
            IDateTimeZoneProvider dateTimeZoneProvider)
        {
            this.smapPackageRepo = smapPackageRepo ?? throw new ArgumentNullException(nameof(smapPackageRepo));
            this.regionalSettings = regionalSettings ?? throw new ArgumentNullException(nameof(regionalSettings));
            this.dateTimeZoneProvider = dateTimeZoneProvider ?? throw new ArgumentNullException(nameof(dateTimeZoneProvider));
        }

        public Task<string> GenerateAsync(TokenDescriptor token, Instant instant)
        {
            // The check runs before the async method starts, so a null token throws at the call
            // rather than inside the returned task.
            _ = token ?? throw new ArgumentNullException(nameof(token));

            return this.GenerateTitleAsync(token, instant);
        }

        private async Task<string> GenerateTitleAsync(TokenDescriptor token, Instant instant)
        {
            // get app title for new record
            var app = await this.smapPackageRepo.GetAppDefinitionForTokenAsync(token).ConfigureAwait(false);
            // SingleOrDefault throws if the definition holds more than one FormPage. A missing
            // app, definition, page list or page leaves the title null, which then becomes empty.
            var title = app?.Definition?.Pages?.OfType<Model.Definition.FormPage>().SingleOrDefault()?.Label;
            if (title == null)
            {
                title = string.Empty;
            }

            var completeTitle = title;
            var neutralCulture = this.regionalSettings.CurrentCulture;
            var dateSeparator = neutralCulture.DateTimeFormat.DateSeparator;
            // Drops every year letter and trims the separator from both ends, so the pattern
            // M/d/yyyy with separator / becomes M/d.
            var shortDateFormat = neutralCulture.DateTimeFormat.ShortDatePattern.Replace("y", string.Empty).Trim(dateSeparator[0]);
            var shortTimeFormat = neutralCulture.DateTimeFormat.ShortTimePattern;
            var formattedTimeString = instant
                .InZone(this.dateTimeZoneProvider.LocalTimezone())
                .LocalDateTime.ToString($"{shortDateFormat} {shortTimeFormat}", neutralCulture);
            var dateTime = $" {formattedTimeString}";

            var titleAndTimeMaxLength = MaxRecordTitleLength - dateTime.Length;

            // Only the label is shortened. With the date and time " 3/7 2:05 PM" (12 characters),
            // the label keeps at most 13 characters, which gives 25 in total.
            titleAndTimeMaxLength = completeTitle.Length < titleAndTimeMaxLength ? completeTitle.Length : titleAndTimeMaxLength;

            return $"{completeTitle.Substring(0, titleAndTimeMaxLength)}{dateTime}";
        }
    }
}
