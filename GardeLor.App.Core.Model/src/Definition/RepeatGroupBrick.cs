namespace GardeLor.App.Core.Model.Definition
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Logic;
    using Shared.IoC;

    /// <summary>
    /// Registered under "RepeatGroup", matching Type.
    /// </summary>
    [Service(typeof(AbstractBrick), "RepeatGroup")]
    public class RepeatGroupBrick : RequireableAbstractBrick, ICustomBrickAsset
    {
        public override string Type
        {
            get
            {
                return "RepeatGroup";
            }
        }

        public string Description
        {
            get;
            set;
        }

        public string ItemLabel
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets the item label source. This can be set within a form design (e.g.: the scanned events of a fingerprint
        ///     scan brick) to set the user value automatically.
        /// </summary>
        /// <value>The item label source.</value>
        public CalculationProperty ItemLabelSource
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults to 0 when absent from the JSON.
        /// </summary>
        public int MaxItemCount
        {
            get;
            set;
        }

        /// <summary>
        /// Never null: it starts empty and the setter rejects null, which GetAssets relies on.
        /// </summary>
        public IList<AbstractBrick> Bricks
        {
            get { return bricks; }
            set
            {
                if(value == null) throw new ArgumentNullException(nameof(value));

                bricks = value;
            }
        }

        #region ICustomBrickAsset
        /// <summary>
        /// Collects assets from direct children that provide them. Assets of bricks nested in a
        /// plain group inside this one are not reached.
        /// </summary>
        public IEnumerable<IAsset> GetAssets()
        {
            return Bricks.OfType<ICustomBrickAsset>().SelectMany(customBrickAsset => customBrickAsset.GetAssets());
        }

        #endregion
        IList<AbstractBrick> bricks = new List<AbstractBrick>();
    }
}
