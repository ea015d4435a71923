namespace GardeLor.App.Core.Model.Definition
{
    using Shared.IoC;
    using Logic;

    /// <summary>
    /// Registered under "Number", matching Type.
    /// </summary>
    [Service(typeof(AbstractBrick), "Number")]
    public class NumberBrick : RequireableAbstractBrick
    {
        #region Public Properties

        public override string Type
        {
            get { return "Number"; }
        }
        
        public NumberTypeEnum NumberType { get; set; }

        /// <summary>
        /// Both bounds are nullable, and each can be absent on its own to leave that side open.
        /// </summary>
        public double? RangeFrom
        {
            get;
            set;
        }

        public double? RangeTo
        {
            get;
            set;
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

        #endregion
    }
}
