/*
 * Drives the attachment brick: it shows the attached file's name, path, size and type icon from
 * the module's data field, and offers attach, replace and delete commands. Attach and replace both
 * run the module's attach flow. Success or a user cancel ends quietly, while any other failure
 * logs each exceptional error and shows one alert built from the first readable error.
 */
using Acr.UserDialogs;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.BrickModules.Attachment;
using GardeLor.App.Core.Services.BrickModules.Attachment.Errors;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;
using System.Linq;
using System.Threading.Tasks;
using FluentResults;
using JetBrains.Annotations;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(IIdentifiedBrickViewModel), "Attachment", ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class AttachmentBrickViewModel : AbstractBrickViewModel<AttachmentBrickModule, AttachmentBrick>
    {
        private readonly IUserDialogs _userDialogs;
        private readonly ILogService _logService;
        private AdvancedAsyncCommand? attachCommand;
        private AdvancedAsyncCommand? replaceCommand;
        private AdvancedAsyncCommand? resetCommand;

        public AttachmentBrickViewModel([NotNull] AttachmentBrickModule brickModule,
            [NotNull] IUserDialogs userDialogs, [NotNull] ILogService logService) : base(brickModule)
        {
            if (brickModule == null)
            {
                throw new System.ArgumentNullException(nameof(brickModule));
            }

            if (userDialogs == null)
            {
                throw new System.ArgumentNullException(nameof(userDialogs));
            }

            if (logService == null)
            {
                throw new System.ArgumentNullException(nameof(logService));
            }

            _userDialogs = userDialogs;
            _logService = logService;
        }

        public AdvancedAsyncCommand? AttachCommand => attachCommand ?? (attachCommand =
            new AdvancedAsyncCommand(AppResources.AttachmentBrick_Attach_Title, AttachAsync));

        /// <summary>
        /// Replace runs the same AttachAsync as AttachCommand, and only the title differs.
        /// </summary>
        public AdvancedAsyncCommand? ReplaceCommand => replaceCommand ?? (replaceCommand =
            new AdvancedAsyncCommand(AppResources.AttachmentBrick_Replace_Title, AttachAsync));

        public AdvancedAsyncCommand? ResetCommand => resetCommand
            ?? (resetCommand = new AdvancedAsyncCommand(AppResources.AttachmentBrick_Delete_Title,
                BrickModule.ResetBrickAsync));

        public bool HasSavedFile => BrickModule.DataField != null;
        public string? FileName => BrickModule.DataField?.FileName;
        public string FilePath => BrickModule.FilePath;
        /// <summary>
        /// The size is shown in KB after dividing by 1024, and is null when no file is saved.
        /// </summary>
        public string? FileSize => BrickModule.DataField == null
            ? null
            : $"{BrickModule.DataField.Size / 1024} KB";

        public ContentTypeIconEnum ContentTypeIcon => BrickModule.FileType.IconEnum;

        private async Task AttachAsync()
        {
            await EvaluateResultAsync(await BrickModule.AttachAsync()).ConfigureAwait(false);
        }

        private async Task EvaluateResultAsync(ResultBase result)
        {
            // A canceled pick is a normal outcome, so the user sees no error alert for backing
            // out.
            if (result.IsSuccess || result.HasError<UserCanceledError>())
            {
                // Nothing to do here
                return;
            }

            // Exceptions are logged before the alert is awaited, so they are recorded even if the
            // user never dismisses it.
            foreach (var exceptionalError in result.Errors.OfType<ExceptionalError>())
            {
                _logService.Error(exceptionalError.Exception);
            }

            var alertConfig = GenerateAlertConfig(result);
            await _userDialogs.AlertAsync(alertConfig).ConfigureAwait(false);
        }

        private static AlertConfig GenerateAlertConfig(ResultBase result)
        {
            // Only the first human-readable error becomes the alert. If there is none, an unknown
            // file-picker error is used instead, so an alert is always produced.
            var alertConfig = result.Errors.OfType<IHumanReadableError>().DefaultIfEmpty(new UnknownFilePickerError())
                .Select(e => e.ToAlertConfig()).First();
            // The OK text is set here for every alert, replacing whatever the error's config
            // carried.
            alertConfig.OkText = AppResources.AttachmentBrick_Error_Ok;
            return alertConfig;
        }
    }
}
