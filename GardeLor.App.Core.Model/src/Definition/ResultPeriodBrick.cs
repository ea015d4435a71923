namespace GardeLor.App.Core.Model.Definition
{
    using Logic;
    using Shared.IoC;

    /// <summary>
    /// Registered under "ResultPeriod"; the value comes from ValueSource.
    /// </summary>
    [Service(typeof(AbstractBrick), "ResultPeriod")]
    public class ResultPeriodBrick : AbstractBrick
    {
        public override string Type
        {
            get { return "ResultPeriod"; }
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
