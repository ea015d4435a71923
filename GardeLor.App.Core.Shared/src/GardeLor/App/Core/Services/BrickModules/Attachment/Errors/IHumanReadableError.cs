/*
 * Contract for errors that expose a title and message for display.
 */
namespace GardeLor.App.Core.Services.BrickModules.Attachment.Errors
{
    public interface IHumanReadableError
    {
        string HumanReadableTitle { get; }
        string HumanReadableMessage { get; }
    }
}
