/*
 * A validation error from a module, which gives its message through a method.
 */
namespace GardeLor.App.Core.Services.ModuleValidationErrors
{
    public interface IModuleValidationError
    {
        string ErrorText();
    }
}
