/*
 * Groups the bricks of a section into child modules built by the brick module factory from the
 * section's Bricks and the given data fields. The section subscribes to each child's
 * IsActiveChanged and raises its own event when any of them changes. A section is active or
 * visible only if its base rules allow it and at least one child is active or visible. A section
 * with no children is therefore never active or visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.Factories;
using GardeLor.App.Core.Shared.IoC;

using Brick = GardeLor.App.Core.Model.Definition.Section;

namespace GardeLor.App.Core.Services.BrickModules
{
    [Service(typeof(IBrickModule), "Section")]
    public sealed class SectionBrickModule : AbstractBrickModule<Brick>, ISectionBrickModule
    {
        /// <summary>
        /// Filled once in the constructor and never changed afterwards; exposed read-only through
        /// ChildModules.
        /// </summary>
        private readonly List<IBrickModule> childModules;

        public SectionBrickModule(
            Brick section,
            IReadOnlyList<IDataField> dataFields,
            IContainerModule parent,
            IBrickModuleFactory brickModuleFactory)
            : base(section, parent)
        {
            if (section == null)
            {
                throw new ArgumentNullException(nameof(section));
            }

            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            if (brickModuleFactory == null)
            {
                throw new ArgumentNullException(nameof(brickModuleFactory));
            }

            this.childModules = new List<IBrickModule>();
            // The factory gets this section as parent, so the children it builds hang under this
            // module.
            foreach (var module in brickModuleFactory.CreateBrickModules(this.Brick.Bricks, this, dataFields))
            {
                // A change in any child can change this section's own IsActive, so the event is
                // passed upward.
                module.IsActiveChanged += this.ChildModuleIsActiveChanged;
                this.childModules.Add(module);
            }

            // Raised once after all children are added, because the section's active state now
            // depends on them.
            this.OnIsActiveChanged();
        }

        public override bool IsActive
        {
            get
            {
                if (base.IsActive)
                {
                    // Any() returns false for an empty list, so a section with no children is
                    // inactive even when base.IsActive is true.
                    return this.ChildModules.Any(module => module.IsActive);
                }
                else
                {
                    return false;
                }
            }
        }

        public override bool IsVisible
        {
            get
            {
                if (base.IsVisible)
                {
                    // A section with no visible child is hidden as a whole.
                    return this.ChildModules.Any(module => module.IsVisible);
                }

                return false;
            }
        }

        public IReadOnlyList<IBrickModule> ChildModules => this.childModules;

        private void ChildModuleIsActiveChanged(object? sender, EventArgs eventArgs)
        {
            this.OnIsActiveChanged();
        }
    }
}
