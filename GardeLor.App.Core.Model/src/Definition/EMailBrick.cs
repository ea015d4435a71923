namespace GardeLor.App.Core.Model.Definition
{
    using Logic;
    using Shared.IoC;

    /// <summary>
    /// Registered as "Mail", the same string Type returns.
    /// </summary>
    [Service(typeof(AbstractBrick), "Mail")]
    public class EmailBrick : RequireableAbstractBrick
    {
        public override string Type
        {
            get { return "Mail"; }
        }

        /// <summary>
        ///     Gets or sets from. This can be set within a form design (e.g.: the scanned events of a fingerprint scan brick) to set the user value automatically.
        /// </summary>
        /// <value>From.</value>
        public CalculationProperty ValueSource
        {
            get;
            set;
        }
    }
}
