/*
 * Checks the localized texts behind AppResources. The first test finds the public static string
 * properties by reflection and requires exactly 670 of them. It fails with the names of any that
 * give null or empty text. The theory pairs each key with the number of arguments its callers
 * pass, then formats the text once with that many and once with one fewer. The text must therefore
 * accept the full set and must use its last placeholder.
 */
using System;
using System.Linq;
using System.Reflection;
using GardeLor.App.Core.Shared.Localization;
using Xunit;

namespace GardeLor.Tests
{
    public class AppResourcesTests
    {
        [Fact]
        public void EveryStringPropertyResolvesToText()
        {
            // Only string properties count, so the ResourceManager and Culture properties used
            // below are left out of both checks.
            var properties = typeof(AppResources)
                .GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string))
                .ToList();

            // Adding or removing a resource text changes this count, so the number must be updated
            // along with it.
            Assert.Equal(670, properties.Count);
            // GetValue(null) reads a static property. The names are collected so the failure
            // message lists every empty text at once, not only the first.
            var empty = properties.Where(p => string.IsNullOrEmpty((string)p.GetValue(null))).Select(p => p.Name).ToList();
            Assert.True(empty.Count == 0, "No text for: " + string.Join(", ", empty));
        }

        // Key -> number of arguments its callers pass to string.Format / FormatWith. The record
        // dialog texts get the record/task label as {0} in front of the caller's arguments
        // (RecordEntryViewModel.CreateRecordInteractionDialogConfig).
        [Theory]
        [InlineData(nameof(AppResources.AccountItemViewModel_ConfirmDeregister_Message), 1)]
        [InlineData(nameof(AppResources.AccountManagementService_UserHasInstalledSmaps_Message), 1)]
        [InlineData(nameof(AppResources.AccountManagementViewModel_InvalidEmailConfirm_Message), 1)]
        [InlineData(nameof(AppResources.AccountManagementViewModel_RegisterFailed_Message), 1)]
        [InlineData(nameof(AppResources.AccountManagementViewModel_RegisterFailed_ToManyRegistrations_Message), 1)]
        [InlineData(nameof(AppResources.AccountManagementViewModel_RegisterSuccessful_Message), 1)]
        [InlineData(nameof(AppResources.AttachmentBrick_MaxFileSizeExceededError_Message), 2)]
        [InlineData(nameof(AppResources.AudioRecordBrick_HeaderText), 1)]
        [InlineData(nameof(AppResources.AudioRecordBrick_InformationText), 1)]
        [InlineData(nameof(AppResources.AudioRecorderViewModel_MaximumDurationString), 2)]
        [InlineData(nameof(AppResources.AudioRecorder_DurationString), 2)]
        [InlineData(nameof(AppResources.Brick_NotConfigured), 1)]
        [InlineData(nameof(AppResources.Brick_NotSupportedYet), 1)]
        [InlineData(nameof(AppResources.Brick_Timestamp_TimeStringFormat), 1)]
        [InlineData(nameof(AppResources.DataSetBrick_Entry_NoValueForColumn), 1)]
        [InlineData(nameof(AppResources.DataSetBrick_SearchView_SearchableColumnsLongHint), 1)]
        [InlineData(nameof(AppResources.DataSetBrick_SearchView_SearchableColumnsLongHintMore), 1)]
        [InlineData(nameof(AppResources.DataSetBrick_SearchView_SearchableColumnsShortHint), 2)]
        [InlineData(nameof(AppResources.DateBrick_FormattedValue_Date), 1)]
        [InlineData(nameof(AppResources.DateBrick_FormattedValue_DateTime), 2)]
        [InlineData(nameof(AppResources.DateBrick_FormattedValue_Time), 1)]
        [InlineData(nameof(AppResources.Dialog_ClientToOldForUpdate_Text), 1)]
        [InlineData(nameof(AppResources.Dialog_CompletedRecordClick_Text), 4)]
        [InlineData(nameof(AppResources.Dialog_CompletingFailedRecordClick_SVD_Text), 3)]
        [InlineData(nameof(AppResources.Dialog_CompletingFailedRecordClick_Text), 3)]
        [InlineData(nameof(AppResources.Dialog_ConfirmFailedDelete_Text), 1)]
        [InlineData(nameof(AppResources.Dialog_DeviceAlreadyRegisteredForUser_Text), 1)]
        [InlineData(nameof(AppResources.Dialog_Invalid_SecurityCode_Text), 1)]
        [InlineData(nameof(AppResources.Dialog_Invalid_SecurityCode_Title), 1)]
        [InlineData(nameof(AppResources.Dialog_RepeatGroup_DeleteCurrentIteration_Title), 1)]
        [InlineData(nameof(AppResources.Dialog_SendingRecordClick_Text), 3)]
        [InlineData(nameof(AppResources.Dialog_SmapAlreadyRegistered_Text), 2)]
        [InlineData(nameof(AppResources.Dialog_SmapDeleted), 1)]
        [InlineData(nameof(AppResources.Dialog_Smap_LicenseRevoked_Text), 1)]
        [InlineData(nameof(AppResources.Dialog_SubmittingFailedRecordClick_IP_Text), 4)]
        [InlineData(nameof(AppResources.Dialog_SubmittingFailedRecordClick_SVD_Text), 4)]
        [InlineData(nameof(AppResources.Dialog_SubmittingFailedRecordClick_Text), 4)]
        [InlineData(nameof(AppResources.Dialog_SubmittingFailedRecordClick_UNF_Text), 4)]
        [InlineData(nameof(AppResources.Dialog_SubmittingRecordClick_Text), 4)]
        [InlineData(nameof(AppResources.Dialog_TransferedRecordClick_Text), 5)]
        [InlineData(nameof(AppResources.DraftDataRecord_DraftTitleWithCount), 1)]
        [InlineData(nameof(AppResources.Error_LoadSmapPage_ParameterMissing), 1)]
        [InlineData(nameof(AppResources.FailedRecordViewModel_ReopenForEdit_Dialog_Message), 2)]
        [InlineData(nameof(AppResources.GpsPositionBrickViewModel_TimeStamp), 1)]
        [InlineData(nameof(AppResources.InlineNotification_FailedData), 1)]
        [InlineData(nameof(AppResources.InlineNotification_PendingData), 1)]
        [InlineData(nameof(AppResources.InlineNotification_SendingData), 1)]
        [InlineData(nameof(AppResources.InlineNotification_TasksAvailable), 1)]
        [InlineData(nameof(AppResources.MaxCharLengthExceededError_ErrorText), 1)]
        [InlineData(nameof(AppResources.MultiSelectViewModel_PreviewValueOverflowText), 1)]
        [InlineData(nameof(AppResources.NumberNotInRangeError_ErrorText_CurrentValueToHigh), 1)]
        [InlineData(nameof(AppResources.NumberNotInRangeError_ErrorText_CurrentValueToHighWithMinAndMaxRange), 2)]
        [InlineData(nameof(AppResources.NumberNotInRangeError_ErrorText_CurrentValueToLow), 1)]
        [InlineData(nameof(AppResources.NumberNotInRangeError_ErrorText_CurrentValueToLowWithMinAndMaxRange), 2)]
        [InlineData(nameof(AppResources.Period_Extension_Day), 1)]
        [InlineData(nameof(AppResources.Period_Extension_Days), 1)]
        [InlineData(nameof(AppResources.Period_Extension_Hours), 3)]
        [InlineData(nameof(AppResources.Period_Extension_Minutes), 2)]
        [InlineData(nameof(AppResources.Period_Extension_Month), 1)]
        [InlineData(nameof(AppResources.Period_Extension_Months), 1)]
        [InlineData(nameof(AppResources.Period_Extension_Seconds), 1)]
        [InlineData(nameof(AppResources.Period_Extension_Year), 1)]
        [InlineData(nameof(AppResources.Period_Extension_Years), 1)]
        [InlineData(nameof(AppResources.PurchaseSummary_GardeLorGetStartedText), 1)]
        [InlineData(nameof(AppResources.Purchasing_HasSubscriptionDialog_Message), 1)]
        [InlineData(nameof(AppResources.RecordItem_CreatedBy_Text), 1)]
        [InlineData(nameof(AppResources.RecordTransmissionChooser_SendEmail), 1)]
        [InlineData(nameof(AppResources.RecordViewModel_TimeToString_Format), 2)]
        [InlineData(nameof(AppResources.RenameRecordDialog_ValidationError_TooLong), 1)]
        [InlineData(nameof(AppResources.RepeatGroupBrick_AddIterationLabel), 1)]
        [InlineData(nameof(AppResources.RepeatGroupBrick_PageOverviewLabel), 2)]
        [InlineData(nameof(AppResources.SendReportSummary_Title), 1)]
        [InlineData(nameof(AppResources.SmapSuccessfulRecords_NoDataHint), 1)]
        [InlineData(nameof(AppResources.SmapSuccessfulRecords_RecordsHideDelay_Days), 1)]
        [InlineData(nameof(AppResources.SmapSuccessfulRecords_StatusHint), 1)]
        [InlineData(nameof(AppResources.TaskSubmission_ConfirmSubmit_Message), 1)]
        [InlineData(nameof(AppResources.TaskSubmission_TaskTitle_ValidationError_TooLong), 1)]
        public void FormattedTextUsesExactlyTheCallersArguments(string key, int argumentCount)
        {
            // Reads the raw text for the key in AppResources.Culture; with a null Culture, the
            // ResourceManager uses the current UI culture.
            var text = AppResources.ResourceManager.GetString(key, AppResources.Culture);
            // The arguments are 1..n as boxed ints; for Period_Extension_Hours with 3 this is {1,
            // 2, 3}.
            var args = Enumerable.Range(1, argumentCount).Cast<object>().ToArray();

            // Formats with the callers' arguments, and needs the last one (placeholder {n-1} is used).
            Assert.False(string.IsNullOrEmpty(string.Format(text, args)));
            // With one argument fewer, a text that uses {n-1} throws FormatException; for
            // Period_Extension_Hours, the arguments {1, 2} fail only if the text contains {2}. For
            // a one-argument key, Take(0) passes nothing, so any {0} throws. A placeholder above
            // {n-1} would already make the earlier Format call throw.
            Assert.Throws<FormatException>(() => string.Format(text, args.Take(argumentCount - 1).ToArray()));
        }
    }
}
