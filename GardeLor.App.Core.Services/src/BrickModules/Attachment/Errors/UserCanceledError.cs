/*
 * Plain FluentResults error marking a canceled pick; it carries no human-readable text.
 */
using FluentResults;

namespace GardeLor.App.Core.Services.BrickModules.Attachment.Errors
{
    public class UserCanceledError : Error
    {
    }
}
