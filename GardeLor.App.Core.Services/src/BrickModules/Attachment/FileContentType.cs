/*
 * Describes the ten document formats attachments may use, each tying a MIME type to a file
 * extension, an iOS UTType, an icon and a display name. The conversion methods search Types
 * case-insensitively and fall back to Unknown when nothing matches. Callers therefore get a
 * non-null value and test for Unknown instead of null. Being a record, instances compare by value,
 * which lets callers use == and Contains on them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GardeLor.App.Core.Model.Definition;

namespace GardeLor.App.Core.Services.BrickModules.Attachment;

[Localizable(false)]
public record FileContentType(
    string MimeType,
    string FileExtension,
    string IosUTType,
    ContentTypeIconEnum IconEnum,
    string HumanReadableName)
{
    public static FileContentType PDF { get; } =
        new("application/pdf", "pdf", "com.adobe.pdf", ContentTypeIconEnum.PDF, "Adobe PDF");

    public static FileContentType DOC { get; } = new("application/msword", "doc", "com.microsoft.word.doc",
        ContentTypeIconEnum.DOC,
        "Word 97");

    /// <summary>
    /// DOCX and ODT share the DOC icon; the spreadsheet and presentation families likewise share
    /// one icon each.
    /// </summary>
    public static FileContentType DOCX { get; } =
        new(
            "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            "docx",
            "org.openxmlformats.wordprocessingml.document",
            ContentTypeIconEnum.DOC, "Word");

    public static FileContentType ODT { get; } = new("application/vnd.oasis.opendocument.text",
        "odt", "org.oasis-open.opendocument.text",
        ContentTypeIconEnum.DOC,
        "OpenDocument Text");

    public static FileContentType XLS { get; } = new("application/vnd.ms-excel", "xls", "com.microsoft.excel.xls",
        ContentTypeIconEnum.XLS,
        "Excel 97");

    public static FileContentType XLSX { get; } =
        new(
            "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            "xlsx",
            "org.openxmlformats.spreadsheetml.sheet",
            ContentTypeIconEnum.XLS, "Excel");

    public static FileContentType ODS { get; } = new("application/vnd.oasis.opendocument.spreadsheet",
        "ods", "org.oasis-open.opendocument.spreadsheet",
        ContentTypeIconEnum.XLS,
        "OpenDocument Spreadsheet");

    public static FileContentType PPT { get; } = new("application/vnd.ms-powerpoint",
        "ppt", "com.microsoft.powerpoint.ppt",
        ContentTypeIconEnum.PPT,
        "PowerPoint 97");

    public static FileContentType PPTX { get; } =
        new(
            "application/vnd.openxmlformats-officedocument.presentationml.presentation",
            "pptx",
            "org.openxmlformats.presentationml.presentation",
            ContentTypeIconEnum.PPT, "PowerPoint");

    public static FileContentType ODP { get; } = new("application/vnd.oasis.opendocument.presentation",
        "odp", "org.oasis-open.opendocument.presentation",
        ContentTypeIconEnum.PPT,
        "OpenDocument Presentation");

    /// <summary>
    /// Unknown is left out of Types, so a lookup returns it only through the ?? fallback, never as
    /// a match.
    /// </summary>
    public static FileContentType Unknown { get; } =
        new(string.Empty, string.Empty, string.Empty, ContentTypeIconEnum.Unknown, string.Empty);

    /// <summary>
    /// An iterator, so each enumeration yields the same static instances again. All ten MIME types
    /// and extensions are distinct, which keeps SingleOrDefault from throwing on more than one
    /// match.
    /// </summary>
    internal static IEnumerable<FileContentType> Types
    {
        get
        {
            yield return PDF;
            yield return DOC;
            yield return DOCX;
            yield return ODT;

            yield return XLS;
            yield return XLSX;
            yield return ODS;

            yield return PPT;
            yield return PPTX;
            yield return ODP;
        }
    }

    public bool IsMimeType(string mimeType) => MimeType.Equals(mimeType, System.StringComparison.OrdinalIgnoreCase);

    public bool IsFileExtension(string extension) =>
        FileExtension.Equals(extension, System.StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// For example "Application/PDF" matches PDF since IsMimeType ignores case, while "image/png"
    /// finds no entry and yields Unknown.
    /// </summary>
    public static FileContentType ConvertFromMimeType(string? mimeType)
    {
        if (mimeType == null)
        {
            return Unknown;
        }

        return Types.SingleOrDefault(type => type.IsMimeType(mimeType)) ?? Unknown;
    }

    /// <summary>
    /// Expects the extension without its dot: "docx" finds DOCX but ".docx" yields Unknown.
    /// </summary>
    public static FileContentType ConvertFromFileExtension(string extension)
    {
        if (extension == null)
        {
            return Unknown;
        }

        return Types.SingleOrDefault(type => type.IsFileExtension(extension)) ?? Unknown;
    }

    [Localizable(false)]
    public override string ToString()
    {
        // PDF renders as "Adobe PDF (.pdf)".
        return HumanReadableName + " (." + FileExtension + ")";
    }
}
