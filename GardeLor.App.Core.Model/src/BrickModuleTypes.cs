/*
 * Defines the string names of the brick module types as compile-time constants. Because they are
 * const, each value is copied into every assembly that references it, so a changed value reaches
 * that code only after it is recompiled.
 */
namespace GardeLor.App.Core.Model
{
    public static class BrickModuleTypes
    {
        public const string AudioRecord = "AudioRecord";
        public const string DataRecordSelect = "DataRecordSelect";
        /// <summary>
        /// The value is "Mail", not the member name, so code has to compare against this constant
        /// rather than the literal "EMail".
        /// </summary>
        public const string EMail = "Mail";
        public const string GpsPosition = "GpsPosition";
        public const string MultiSelect = "MultiSelect";
        public const string Photo = "Photo";
        public const string Signature = "Signature";
        public const string Input = "Input";
        public const string ScanCode = "ScanCode";
        public const string Select = "Select";
        public const string Checkbox = "Checkbox";
        public const string Date = "Date";
        public const string Number = "Number";
        public const string Timestamp = "Timestamp";
        public const string StaticText = "StaticText";
        public const string Hyperlink = "Hyperlink";
        public const string StaticImage = "StaticImage";
        public const string Section = "Section";
        /// <summary>
        /// The value is "Page", while AboutPage, ContentPage and PrivacyPage use their member names
        /// as values. GpsPosition and RepeatGroup share their strings with BrickResultTypes.
        /// </summary>
        public const string FormPage = "Page";
        public const string AboutPage = "AboutPage";
        public const string ContentPage = "ContentPage";
        public const string Sketch = "Sketch";
        public const string SimpleGroup = "SimpleGroup";
        public const string RepeatGroup = "RepeatGroup";
        public const string ResultText = "ResultText";
        public const string ResultNumber = "ResultNumber";
        public const string ResultPeriod = "ResultPeriod";
        public const string PhoneCall = "PhoneCall";
        public const string Rating = "Rating";
        public const string Separator = "Separator";
        public const string StaticAttachment = "StaticAttachment";
        public const string PrivacyPage = "PrivacyPage";
        public const string SendReportMail = "SendReportMail";
        public const string Attachment = "Attachment";
    }

}
