/*
 * Lets the user pick one file and returns it only if three checks pass: its extension names an
 * allowed type, its size is at most MaxFileSize, and the content detector agrees with the
 * extension. Each failure becomes a FluentResults error. On success the open stream passes to the
 * caller inside PickerResult, and every failure path after opening disposes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FluentResults;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.BrickModules.Attachment.Errors;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using Xamarin.Essentials;

namespace GardeLor.App.Core.Services.BrickModules.Attachment;

[Service(typeof(IAttachmentPicker), Shared.IoC.ServiceBehaviour.Singleton)]
public class AttachmentPicker : IAttachmentPicker
{
    private readonly IFilePickerWrapper filePickerWrapper;
    private readonly IFileContentTypeDetector fileContentTypeDetector;

    /// <summary>
    /// 4 * 1024 * 1024 = 4,194,304 bytes; a file of exactly this size passes, since the check below
    /// is strictly greater.
    /// </summary>
    private const int MaxFileSize = 4 * 1024 * 1024;

    public AttachmentPicker(IFilePickerWrapper filePickerWrapper, IFileContentTypeDetector fileContentTypeDetector)
    {
        if (filePickerWrapper is null)
        {
            throw new ArgumentNullException(nameof(filePickerWrapper));
        }

        if (fileContentTypeDetector is null)
        {
            throw new ArgumentNullException(nameof(fileContentTypeDetector));
        }

        this.filePickerWrapper = filePickerWrapper;
        this.fileContentTypeDetector = fileContentTypeDetector;
    }

    public async Task<Result<PickerResult>> PickAsync(ICollection<FileContentType> allowedTypes)
    {
        if (allowedTypes == null)
        {
            throw new ArgumentNullException(nameof(allowedTypes));
        }

        if (allowedTypes.Any() == false)
        {
            throw new ArgumentException("allowedTypes must contain at least one value", nameof(allowedTypes));
        }

        var pickerTitle = AppResources.AttachmentPicker_PickerTitle;
        // Exceptions from the platform picker become failed results: a PermissionException maps to
        // FilePickerPermissionDeniedError, anything else to an ExceptionalError that keeps the
        // exception.
        var pickResult = await Result.Try(() => this.filePickerWrapper.PickAsync(pickerTitle, allowedTypes),
                ex => ex switch
                {
                    PermissionException => new FilePickerPermissionDeniedError(),
                    _ => new ExceptionalError(ex.Message, ex)
                });

        if (pickResult.IsFailed)
        {
            return pickResult.ToResult();
        }

        var fileResult = pickResult.Value;
        // A null file with no exception is treated as the user dismissing the picker.
        if (fileResult == null)
        {
            return Result.Fail(new UserCanceledError());
        }

        // FileInfo.Extension keeps the dot, so "Report.PDF" gives "PDF", which matches PDF because
        // the lookup ignores case.
        var fileExtension = new FileInfo(fileResult.Name).Extension.TrimStart('.');
        var detectedFileType = FileContentType.ConvertFromFileExtension(fileExtension);

        if (detectedFileType == FileContentType.Unknown)
        {
            return Result.Fail(new NotAllowedFileContentTypeError(allowedTypes));
        }

        if (allowedTypes.Contains(detectedFileType) == false)
        {
            return Result.Fail(new NotAllowedFileContentTypeError(allowedTypes));
        }

        // The stream is opened only after the name-based checks pass.
        var stream = await fileResult.OpenStreamAsync();
        if (stream.Length > MaxFileSize)
        {
            var error = new MaxFileSizeExceededError(stream.Length, MaxFileSize);
            stream.Dispose();
            return Result.Fail(error);
        }

        // The extension-derived type is compared with what the detector reports from the bytes, so
        // a file renamed to another allowed extension is rejected.
        var fileType =
            await this.fileContentTypeDetector.DetectFromStream(stream, fileExtension);
        if (detectedFileType != fileType)
        {
            stream.Dispose();
            return Result.Fail(new ContentOfFileDiffersFromFileExtensionError());
        }

        return Result.Ok(new PickerResult(fileResult.Name, stream, detectedFileType));
    }
}
