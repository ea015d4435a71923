/*
 * Builds a group of child brick modules and combines their state into the group's state. The
 * constructor asks the factory for one module per brick to show. It can add generated static-text
 * bricks for the group's label and description in front of the group's own bricks. It then
 * subscribes to each child's IsActive and data field events, and Dispose removes those handlers. A
 * data field change clears IsVirgin and raises the group's own BrickModuleChanged event. IsActive
 * and IsVisible ignore the generated text bricks, so a group that contains only its label or
 * description counts as inactive and hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.Factories;
using GardeLor.App.Core.Services.Validators;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Services.BrickModules
{
    [Service(typeof(IBrickModule), "SimpleGroup", ServiceBehaviour.NewInstance)]
    public sealed class GroupBrickModule : AbstractBrickModule<GroupBrick>, IDisposable, IGroupBrickModule
    {
        private const string groupDescriptionSuffix = ".GroupDescription";
        private const string groupLabelSuffix = ".GroupLabel";

        private readonly List<IBrickModule> childModules;

        public GroupBrickModule(
            GroupBrick groupBrick,
            IReadOnlyList<IDataField> dataFields,
            IContainerModule parent,
            IBrickModuleFactory brickModuleFactory)
            : base(groupBrick, parent)
        {
            if (brickModuleFactory == null)
            {
                throw new ArgumentNullException(nameof(brickModuleFactory));
            }

            // The list must exist before CreateChildBrickModules fills it, and IsVirgin stays true
            // until a child's data field first changes.
            childModules = new List<IBrickModule>();
            IsVirgin = true;
            CreateChildBrickModules(dataFields, brickModuleFactory);
            StartListeningToChildChanges();
        }

        private void CreateChildBrickModules(
            IReadOnlyList<IDataField> dataFields,
            IBrickModuleFactory brickModuleFactory)
        {
            var bricksToShow = GetBricksToShow();

            var brickModules = brickModuleFactory.CreateBrickModules(bricksToShow, this, dataFields);

            foreach (var childModule in brickModules)
            {
                // Children learn whether they sit inside an inline-visualized group; the value is
                // set once here.
                childModule.IsWithinVisibleGroup = IsEmphasized;
                childModules.Add(childModule);
            }
        }

        private void StartListeningToChildChanges()
        {
            foreach (var childModule in ChildModules)
            {
                // These handlers hold references to this group, and Dispose removes them.
                childModule.IsActiveChanged += ChildModuleIsActiveChanged;

                if (childModule is IBrickModuleWithDataField withDataField)
                {
                    withDataField.DataFieldChanged += ChildModuleDataFieldChanged;
                }
            }
        }

        private List<AbstractBrick> GetBricksToShow()
        {
            // Both generated bricks are inserted at index 0, and the description is inserted
            // first, so the final order is label, description, then the group's own bricks.
            var bricksToShow = Brick.Bricks.ToList();

            if (!string.IsNullOrWhiteSpace(Brick.Description))
            {
                bricksToShow.Insert(0, new StaticTextBrick
                {
                    BrickId = DescriptionBrickId,
                    TextLayout = TextLayoutEnum.Information,
                    Label = Brick.Description
                });
            }

            // The label brick is added only when the group is not shown on its own page.
            if (!DisplayOnOwnPage && !string.IsNullOrWhiteSpace(Brick.Label))
            {
                bricksToShow.Insert(0, new StaticTextBrick
                {
                    BrickId = LabelBrickId,
                    TextLayout = TextLayoutEnum.Normal,
                    Label = Brick.Label
                });
            }

            return bricksToShow;
        }

        /// <summary>
        /// For a group with BrickId "g1" this gives "g1.GroupLabel", and the description id is
        /// "g1.GroupDescription".
        /// </summary>
        private string LabelBrickId => $"{BrickId}{groupLabelSuffix}";

        private string DescriptionBrickId => $"{BrickId}{groupDescriptionSuffix}";

        public override bool IsActive => base.IsActive && ChildModules.Any(module => module.IsActive && module.Brick.BrickId != LabelBrickId && module.Brick.BrickId != DescriptionBrickId);
        public override bool IsVisible => base.IsVisible && ChildModules.Any(module => module.IsVisible && module.Brick.BrickId != LabelBrickId && module.Brick.BrickId != DescriptionBrickId);

        private void ChildModuleDataFieldChanged()
        {
            IsVirgin = false;
            OnBrickModuleChanged();
        }

        public IReadOnlyList<IBrickModule> ChildModules => childModules;
        public bool IsVirgin { get; set; }

        public bool DisplayOnOwnPage => Brick.Appearance == GroupBrick.AppearanceEnum.AsPage;

        public bool IsEmphasized => Brick.Appearance == GroupBrick.AppearanceEnum.InlineVisualized;

        private void ChildModuleIsActiveChanged(object sender, System.EventArgs eventArgs) => OnIsActiveChanged();

        /// <summary>
        /// Only active children that have a data field are checked, so a group with none of them is
        /// valid because All on an empty sequence is true.
        /// </summary>
        public bool IsValid => ChildModules
            .Where(module => module.IsActive)
            .OfType<IBrickModuleWithDataField>()
            .All(brickModule => brickModule.IsValid);

        public string SingleErrorText() => IsValid
            ? string.Empty
            : AppResources.GroupBrick_ValidationErrorText;

        /// <summary>
        /// Declared with new, so this event is separate from the base class event. Subscribers
        /// reached through the base type do not receive it.
        /// </summary>
        public new event Action BrickModuleChanged;

        private void OnBrickModuleChanged() => BrickModuleChanged?.Invoke();

        private void Dispose(bool disposing)
        {
            // Only the call from Dispose() unsubscribes; the call with false does nothing.
            if (!disposing)
            {
                return;
            }

            foreach (var childModule in ChildModules)
            {
                childModule.IsActiveChanged -= ChildModuleIsActiveChanged;

                if (childModule is IBrickModuleWithDataField withDataField)
                {
                    withDataField.DataFieldChanged -= ChildModuleDataFieldChanged;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
