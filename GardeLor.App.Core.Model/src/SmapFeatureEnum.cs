/*
 * Lists one feature, TaskCreationActivated, which is also the default value.
 */
namespace GardeLor.App.Core.Model
{
    public enum SmapFeatureEnum
    {
        TaskCreationActivated
    }
}
