/*
 * Result brick that exposes its value as a string and whether it has one.
 */
namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    public interface IResultBrickViewModel : IIdentifiedBrickViewModel
    {
        bool HasValue { get; }

        string Value { get; }
    }
}
