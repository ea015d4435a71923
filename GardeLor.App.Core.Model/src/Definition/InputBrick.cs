namespace GardeLor.App.Core.Model.Definition
{
    using Logic;
    using Newtonsoft.Json;
    using Shared.IoC;

    /// <summary>
    /// Registered under "Input", matching Type.
    /// </summary>
    [Service(typeof(AbstractBrick), "Input")]
    public class InputBrick : RequireableAbstractBrick
    {
        public override string Type
        {
            get { return "Input"; }
        }

        public string Placeholder
        {
            get;
            set;
        }

        public string ValidationPattern
        {
            get;
            set;
        }

        public string ValidationPatternMessage { get; set; }

        /// <summary>
        /// Derived from the pattern and not written to JSON; an empty pattern counts as none.
        /// </summary>
        [JsonIgnore]
        public bool HasValidationPattern
        {
            get { return !string.IsNullOrEmpty(ValidationPattern); }
        }

        /// <summary>
        /// Null means no length limit.
        /// </summary>
        public int? MaxCharLength
        {
            get;
            set;
        }

        public LineBreakModeEnum LineBreakMode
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

        public enum LineBreakModeEnum
        {
            AllowLineBreaks,
            NoUserLineBreaks
        }
    }
}
