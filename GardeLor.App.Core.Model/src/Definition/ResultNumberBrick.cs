namespace GardeLor.App.Core.Model.Definition
{
    using Shared.IoC;
    using Logic;

    /// <summary>
    /// Registered under "ResultNumber"; the value comes from ValueSource, not from user input.
    /// </summary>
    [Service(typeof(AbstractBrick), "ResultNumber")]
    public class ResultNumberBrick : AbstractBrick
    {
        public override string Type
        {
            get { return "ResultNumber"; }
        }

        /// <summary>
        /// Set to keep the computed value while not showing it to the user.
        /// </summary>
        public bool HideFromUser
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets from. This can be set within a form design (e.g.: the scanned events of a fingerprint scan brick) to
        ///     set the user value automatically.
        /// </summary>
        /// <value>From.</value>
        public CalculationProperty ValueSource
        {
            get;
            set;
        }
    }
}
