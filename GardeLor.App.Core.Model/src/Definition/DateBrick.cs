namespace GardeLor.App.Core.Model.Definition
{
    using Shared.IoC;

    /// <summary>
    /// Registered under "Date", matching Type.
    /// </summary>
    [Service(typeof(AbstractBrick), "Date")]
    public class DateBrick : RequireableAbstractBrick
    {
        public override string Type
        {
            get { return "Date"; }
        }

        /// <summary>
        ///     Gets or sets the mode. This is the indicator if the user has to enter a time and/or a date.
        /// </summary>
        public ModeEnum DateMode
        {
            get;
            set;
        }

        public enum ModeEnum
        {
            Date,
            Time,
            DateTime
        }
    }
}
