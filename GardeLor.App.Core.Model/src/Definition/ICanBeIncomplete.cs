/*
 * Marks objects that can report whether they are incomplete.
 */
namespace GardeLor.App.Core.Model.Definition
{
    public interface ICanBeIncomplete
    {
        bool IsIncomplete { get; }
    }
}
