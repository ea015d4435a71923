/*
 * Per-feature permission flags. Tasks defaults to a new instance, with CanForward false.
 */
namespace GardeLor.App.Core.Model
{
    public class FeaturePermissions
    {
        public TaskPermissions Tasks { get; set; } = new TaskPermissions();

        public class TaskPermissions
        {
            public bool CanForward { get; set; }
        }
    }
}
