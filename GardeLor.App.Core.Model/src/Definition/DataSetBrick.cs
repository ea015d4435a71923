namespace GardeLor.App.Core.Model.Definition
{
    using System.Collections.Generic;
    using Logic;
    using Shared.IoC;

    /// <summary>
    /// Registered as "DataRecordSelect", which differs from the class name; the JSON must use the
    /// registered string.
    /// </summary>
    [Service(typeof(AbstractBrick), "DataRecordSelect")]
    public class DataSetBrick : RequireableAbstractBrick, ICustomBrickAsset, ICanBeIncomplete
    {
        public override string Type
        {
            get { return "DataRecordSelect"; }
        }

        /// <summary>
        ///     Gets or sets the name of the asset that is the data set for display within this brick.
        /// </summary>
        /// <value>The name of the asset.</value>
        public CustomAsset Asset
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets the entries count that should be displayed.
        ///     Example: 5 means that the 5 (datasets of the defined<see cref="Asset" />) are displayed for the user for selection.
        /// </summary>
        public int RowCount
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets the columns options.
        /// </summary>
        /// <value>The columns.</value>
        public List<ColumnOption> Columns
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets the search value source. This can be set within a form design (e.g.: the labeled event of a fingerprint scan brick) to set the search automatically when the form appears.
        /// </summary>
        /// <value>The search value source.</value>
        public CalculationProperty SearchValueSource
        {
            get;
            set;
        }

        /// <summary>
        /// Incomplete when there is no asset or no column at all. The converter then swaps this
        /// brick for a "not configured" text brick, so the columns list is never empty on a
        /// rendered brick.
        /// </summary>
        public bool IsIncomplete
        {
            get
            {
                return Asset == null
                   || (Columns == null || Columns.Count == 0);
            }
        }

        #region IHasCustomBrickAsset Members

        /// <summary>
        /// Yields nothing for an incomplete brick, so no download is requested for a data set that
        /// cannot be displayed.
        /// </summary>
        public IEnumerable<IAsset> GetAssets()
        {
            if(IsIncomplete)
                yield break;

            if(Asset == null)
                yield break;

            yield return Asset;
        }

        #endregion

        public class ColumnOption
        {
            public string ColumnId
            {
                get;
                set;
            }

            public string Title
            {
                get;
                set;
            }

            public string DataType
            {
                get;
                set;
            }

            /// <summary>
            /// Compares to the enum name "String" exactly, so "string" in another casing counts as
            /// not text.
            /// </summary>
            public bool IsStringDataType
            {
                get { return DataType == DataTypeEnum.String.ToString("G"); }
            }

            /// <summary>
            ///     Determines whether this column displays one of the value columns.
            /// </summary>
            public bool IsValue
            {
                get;
                set;
            }

            public bool CanSearch
            {
                get;
                set;
            }

            public bool DisplayDetail
            {
                get;
                set;
            }

            public bool DisplayResult
            {
                get;
                set;
            }

            public enum DataTypeEnum
            {
                String,
                Number
            }
        }
    }
}
