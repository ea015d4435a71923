/*
 * Holds one spacing rule: a pair of named brick categories and the BrickSpace to use when a brick
 * of the first category is followed by a brick of the second. The constructor looks both names up
 * in a fixed static table of predicates, so an unknown name fails when the rule is built and not
 * later during matching. IsMatch then tests the earlier and the later brick view model against the
 * two stored predicates.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel.SubpageGroupBrick;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel.InputBrick;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel.PhotoBrick;

namespace GardeLor.App.Core.Runtime.BrickViewModelCollection.BrickViewModelVisibilityContext.BrickSpaceCalculator
{
    [DebuggerDisplay("{firstBrickCategory}, {secondBrickCategory}, {BrickSpace}")]
    public class BrickCombination : IBrickCombination
    {
        /// <summary>
        /// Maps each category name to a type test on a brick view model. The entries can overlap: a
        /// StaticImageBrickViewModel with both a header and a caption passes the "Bild (mit Titel)"
        /// test and the "Bild (mit Beschr.)" test. TextBrickViewModel is split by Layout, so every
        /// text brick falls into exactly one of "Gruppentitel" and "Fließtexte". "Abschnitt/Seite"
        /// is the only entry that accepts null, so it is the one that can match when there is no
        /// brick before or after a spacer.
        /// </summary>
        [Localizable(false)]
        private static readonly Dictionary<string, Func<IBrickViewModel, bool>> BrickCategoryMapping =
            new Dictionary<string, Func<IBrickViewModel, bool>>
            {
                {"Abschnitt/Seite", x => x == null || x is SectionBrickViewModel || x is SectionDividerBrickViewModel},
                {"Gruppentitel", x => x is TextBrickViewModel y && y.Layout == TextLayoutEnum.GroupLabel},
                {"Gruppenende", x => x is GroupEndBrickViewModel},
                {"Gruppenanfang", x => x is GroupStartBrickViewModel},
                {
                    "Kastenbausteine", x => x is InputBrickViewModel || x is EmailBrickViewModel
                                            || x is NumberBrickViewModel || x is IResultBrickViewModel
                                            || x is AudioRecordBrickViewModel || x is DateBrickViewModel
                                            || x is DataSetBrickViewModel || x is GpsPositionBrickViewModel
                                            || x is MultiSelectBrickViewModel || x is SelectBrickViewModel
                                            || x is PhotoBrickViewModel || x is RatingBrickViewModel
                                            || x is RepeatGroupBrickViewModel || x is ScanCodeBrickViewModel
                                            || x is SignatureBrickViewModel || x is SketchBrickViewModel
                                            || x is TimestampBrickViewModel || x is AttachmentBrickViewModel
                },
                {"Fließtexte", x => x is TextBrickViewModel y && y.Layout != TextLayoutEnum.GroupLabel},
                {"Bild (mit Titel)", x => x is StaticImageBrickViewModel img && img.HasHeader},
                {"Bild (ohne Titel)", x => x is StaticImageBrickViewModel img && img.HasHeader == false},
                {"Bild (mit Beschr.)", x => x is StaticImageBrickViewModel img && img.HasCaption},
                {"Bild (ohne Beschr.)", x => x is StaticImageBrickViewModel img && img.HasCaption == false},
                {"Trennlinie", x => x is SeparatorBrickViewModel},
                {
                    "Dok/Link/Tel", x => x is HyperlinkBrickViewModel || x is PhoneCallBrickViewModel
                                         || x is StaticAttachmentBrickViewModel
                },
                {"Checkbox", x => x is CheckboxBrickViewModel},
                {"Unterseite", x => x is SubpageGroupBrickViewModel}
            };

        /// <summary>
        /// The category name is kept only for DebuggerDisplay and ToString; matching uses the
        /// predicate resolved from it.
        /// </summary>
        private readonly string firstBrickCategory;
        private readonly Func<IBrickViewModel, bool> FirstBrickCategoryPredicate;

        private readonly string secondBrickCategory;
        private readonly Func<IBrickViewModel, bool> SecondBrickCategoryPredicate;

        [Localizable(false)]
        public BrickCombination(string firstBrickCategory, string secondBrickCategory, BrickSpaceEnum brickSpace)
        {
            if (firstBrickCategory == null)
            {
                throw new ArgumentNullException("firstBrickCategory");
            }
            if (secondBrickCategory == null)
            {
                throw new ArgumentNullException("secondBrickCategory");
            }
            // The dictionary uses the default ordinal string comparer, so a name must match a
            // table key exactly, including case and umlauts.
            if (!BrickCategoryMapping.ContainsKey(firstBrickCategory))
            {
                throw new InvalidOperationException($"BrickDescription {firstBrickCategory} unknown");
            }
            if (!BrickCategoryMapping.ContainsKey(secondBrickCategory))
            {
                throw new InvalidOperationException($"BrickDescription {secondBrickCategory} unknown");
            }

            this.firstBrickCategory = firstBrickCategory;
            this.secondBrickCategory = secondBrickCategory;

            // The indexer cannot throw here because both keys were checked above.
            FirstBrickCategoryPredicate = BrickCategoryMapping[firstBrickCategory];
            SecondBrickCategoryPredicate = BrickCategoryMapping[secondBrickCategory];

            BrickSpace = brickSpace;
        }

        #region IBrickCombination

        public BrickSpaceEnum BrickSpace { get; }

        /// <summary>
        /// Order matters: a rule for category A followed by category B does not match B followed by
        /// A. Both arguments may be null, and only a null-accepting category can match a null
        /// argument.
        /// </summary>
        public bool IsMatch(IBrickViewModel first, IBrickViewModel second)
        {
            return FirstBrickCategoryPredicate(first) && SecondBrickCategoryPredicate(second);
        }

        #endregion

        /// <summary>
        /// Renders the rule as "first space second", for example "Trennlinie None Checkbox" when
        /// the rule was built with BrickSpaceEnum.None.
        /// </summary>
        [Localizable(false)]
        public override string ToString()
        {
            return $"{firstBrickCategory} {BrickSpace} {secondBrickCategory}";
        }
    }
}
