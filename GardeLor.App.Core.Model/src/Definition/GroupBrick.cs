/*
 * Holds child bricks under a brick typed SimpleGroup, shown inline, inline visualized or as a
 * sub-page according to Appearance. The child list is never null, and sub-pages get a localized
 * fallback label.
 */
namespace GardeLor.App.Core.Model.Definition
{
    using System;
    using System.Collections.Generic;
    using Shared.IoC;
    using Shared.Localization;

    [Service(typeof(AbstractBrick), "SimpleGroup")]
    public class GroupBrick : AbstractBrick
    {
        public override string Type
        {
            get { return "SimpleGroup"; }
        }

        public List<AbstractBrick> Bricks
        {
            get { return bricks; }
            set
            {
                // Rejecting null keeps Bricks non-null, as the field also starts as an empty list.
                if (value == null) throw new ArgumentNullException(nameof(value));

                bricks = value;
            }
        }

        public string Description
        {
            get;
            set;
        }

        public AppearanceEnum Appearance
        {
            get; set;
        }

        public override string Label
        {
            get
            {
                // Only AsPage groups get the fallback: an AsPage group with label "  " shows
                // GroupBrick_Label_SubPageDefault, while an Inline group returns the blank label
                // as is; the setter stores the raw value.
                if(Appearance == AppearanceEnum.AsPage && string.IsNullOrWhiteSpace(base.Label))
                {
                    return AppResources.GroupBrick_Label_SubPageDefault;
                }

                return base.Label;
            }
            set { base.Label = value; }
        }

        public enum AppearanceEnum
        {
            Inline,
            InlineVisualized,
            AsPage
        }
        List<AbstractBrick> bricks = new List<AbstractBrick>();
    }
}
