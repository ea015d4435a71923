/*
 * Binds an attachment brick to a single stored file. The constructor turns the brick's allowed
 * MIME types into FileContentType values and rejects unsupported or empty lists. AttachAsync asks
 * the picker for a file of those types and then saves it through SaveAsync, which replaces any
 * existing stored file and fills DataField. The File* properties read back from DataField, and
 * ResetBrickAsync clears it and deletes the stored file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentResults;
using MvvmCross.Plugin.Messenger;
using NodaTime;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Services.BrickModules.Attachment.Errors;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Messages;

namespace GardeLor.App.Core.Services.BrickModules.Attachment;

[Service(typeof(IBrickModule), "Attachment")]
public class
    AttachmentBrickModule : AbstractBrickModule<Model.Definition.AttachmentBrick, SingleFileDataField>
{
    private readonly IAttachmentPicker attachmentPicker;
    private readonly System.Collections.ObjectModel.ReadOnlyCollection<FileContentType> allowedFileContentTypes;
    protected readonly IRecordAttachmentFileService recordAttachmentFileService;
    protected readonly IMvxMessenger messenger;
    protected readonly IClock clock;

    public AttachmentBrickModule(Model.Definition.AttachmentBrick brick, IDataField dataField,
        IContainerModule parent,
        IRecordAttachmentFileService recordAttachmentFileService, IMvxMessenger messenger, IClock clock,
        IAttachmentPicker attachmentPicker) : base(
        brick, dataField, parent)
    {
        if (brick is null)
        {
            throw new ArgumentNullException(nameof(brick));
        }

        if (parent is null)
        {
            throw new ArgumentNullException(nameof(parent));
        }

        if (recordAttachmentFileService is null)
        {
            throw new ArgumentNullException(nameof(recordAttachmentFileService));
        }

        if (messenger is null)
        {
            throw new ArgumentNullException(nameof(messenger));
        }

        if (clock is null)
        {
            throw new ArgumentNullException(nameof(clock));
        }

        if (attachmentPicker is null)
        {
            throw new ArgumentNullException(nameof(attachmentPicker));
        }

        this.recordAttachmentFileService = recordAttachmentFileService;
        this.messenger = messenger;
        this.clock = clock;

        if (brick.AllowedMimeTypes == null)
        {
            throw new ArgumentException("AllowedMimeTypes Property must be set", nameof(brick));
        }

        // Each MIME type maps to its known FileContentType or to Unknown; for example
        // ["application/pdf", "image/png"] yields [PDF, Unknown].
        this.allowedFileContentTypes = brick.AllowedMimeTypes.Select(FileContentType.ConvertFromMimeType).OfType<FileContentType>().ToList().AsReadOnly();
        // A string with no known type maps to Unknown, whose MIME type differs from it, so it
        // survives Except; in the example above "image/png" remains and the next check throws.
        // Except compares case-sensitively, so a differently cased spelling of a known type also
        // ends up here.
        var unknownMimeTypes = brick.AllowedMimeTypes.Except(allowedFileContentTypes.Select(x => x.MimeType)).ToList();
        if (unknownMimeTypes.Any())
        {
            throw new ArgumentException("AllowedMimeTypes Property contains unsupported MimeTypes: " + string.Join(";", unknownMimeTypes), nameof(brick));
        }

        // Reached only with an empty AllowedMimeTypes list, since a non-empty list either maps
        // fully or fails the previous check.
        if (allowedFileContentTypes.Any() == false)
        {
            throw new ArgumentException("AllowedMimeTypes contains no supported MimeTypes", nameof(brick));
        }

        this.attachmentPicker = attachmentPicker;
    }

    public string? FileName
    {
        get => DataField?.FileName;
    }

    public FileContentType FileType
    {
        // With no DataField the MIME type is null, which maps to Unknown.
        get => FileContentType.ConvertFromMimeType(DataField?.ContentType);
    }

    public string? FilePath
    {
        get => DataField is null
            ? null
            : this.recordAttachmentFileService.GetAssetFileFullPath(SmapToken, DataRecordId, DataField.FileId);
    }

    public async Task ResetBrickAsync()
    {
        // The id is read before DataField is cleared, because clearing it drops the only reference
        // to the stored file; the field stays cleared even if the deletion throws.
        Guid? fileId = DataField?.FileId;
        DataField = null;
        if (fileId != null)
        {
            await this.recordAttachmentFileService.DeleteAssetFileAsync(SmapToken, DataRecordId, fileId.Value)
                .ConfigureAwait(false);
        }
    }

    public async Task<Result> AttachAsync()
    {
        // The picker call is bracketed by two sub-page request messages, false before and true
        // after. The second is sent before the result is checked, so it follows both failed and
        // successful picks.
        this.messenger.Publish(new BrickSubPageRequestMessage(this, BrickId, false));
        var result =
            await this.attachmentPicker.PickAsync(this.allowedFileContentTypes);
        this.messenger.Publish(new BrickSubPageRequestMessage(this, BrickId, true));

        if (result.IsFailed)
        {
            return result.ToResult();
        }

        // Disposes the picked stream once saving ends; Result.Try turns any exception from
        // SaveAsync into a failed Result.
        using var pickerResult = result.Value;
        return await Result.Try(() => SaveAsync(pickerResult));
    }

    private async Task SaveAsync(PickerResult pickerResult)
    {
        // An existing attachment is cleared and its file deleted before the new one is written.
        if (DataField != null)
        {
            await ResetBrickAsync();
        }

        Guid newFileId = Guid.NewGuid();
        var checkSum = await this.recordAttachmentFileService.SaveAsync(SmapToken, DataRecordId, newFileId,
                pickerResult.Stream)
            .ConfigureAwait(false);

        // Size is cast to int; the picker rejects streams over 4,194,304 bytes, which is well
        // within int range.
        DataField = new SingleFileDataField(BrickId)
        {
            FileName = pickerResult.Name,
            ContentType = pickerResult.ContentType.MimeType,
            Timestamp = clock.Now(),
            Size = (int)pickerResult.Stream.Length,
            FileId = newFileId,
            CheckSum = checkSum,
        };
    }
}
