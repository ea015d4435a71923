namespace GardeLor.App.Core.Model
{
    /// <summary>
    /// Represents the recipient of a task.
    /// </summary>
    public class TaskRecipient
    {
        /// <summary>
        /// Both values are free text and neither is checked here.
        /// </summary>
        public string Email { get; set; }
        public string Name { get; set; }
    }
}
