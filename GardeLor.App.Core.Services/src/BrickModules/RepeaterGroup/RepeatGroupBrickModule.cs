using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.Factories;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Services.BrickModules.RepeaterGroup
{
    /// <summary>
    /// A group of bricks the user fills several times. Each iteration holds its own sub-modules;
    /// the data field stores one list of fields per iteration, in iteration order, and is rebuilt
    /// whenever an iteration is added, deleted or changed.
    /// </summary>
    [Service(typeof(IBrickModule), "RepeatGroup", ServiceBehaviour.NewInstance)]
    public sealed class RepeatGroupBrickModule : AbstractBrickModule<RepeatGroupBrick, RepeatGroupDataField>, IDisposable
    {
        private readonly IBrickModuleFactory brickModuleFactory;
        private readonly ILogicFactory logicFactory;
        private readonly List<RepeatGroupIterationModule> iterations = new List<RepeatGroupIterationModule>();

        public RepeatGroupBrickModule(
            RepeatGroupBrick brick,
            IDataField dataField,
            IContainerModule parent,
            IBrickModuleFactory brickModuleFactory,
            ILogicFactory logicFactory)
            : base(brick, dataField, parent)
        {
            if (brick == null)
            {
                throw new ArgumentNullException(nameof(brick));
            }

            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            this.brickModuleFactory = brickModuleFactory ?? throw new ArgumentNullException(nameof(brickModuleFactory));
            this.logicFactory = logicFactory ?? throw new ArgumentNullException(nameof(logicFactory));

            // The stored iterations are rebuilt in their stored order; loading them is no edit, so
            // the field is not written back here.
            foreach (var iterationFields in DataField?.Values ?? new List<List<IDataField>>())
            {
                AddIteration(iterationFields);
            }
        }

        public string? Description => Brick.Description;

        public IEnumerable<IRepeatGroupIterationModule> Iterations => iterations;

        /// <summary>
        /// A maximum of 0 means the number of iterations is not limited.
        /// </summary>
        public bool IterationLimitReached => Brick.MaxItemCount > 0 && iterations.Count >= Brick.MaxItemCount;

        public override bool IsValueEmpty => !iterations.Any();

        /// <summary>
        /// Raised after an iteration was added or deleted, and when an iteration's label changed.
        /// </summary>
        public event EventHandler IterationListChanged;

        /// <summary>
        /// Appends an iteration with empty sub-modules; nothing happens once the limit is reached.
        /// </summary>
        public void AddEmptyIteration()
        {
            if (IterationLimitReached)
            {
                return;
            }

            AddIteration(null);
            UpdateDataField();
            OnIterationListChanged();
        }

        /// <summary>
        /// The following iterations move up one place. An index outside the list changes nothing.
        /// </summary>
        public void DeleteIteration(int index)
        {
            if (index < 0 || index >= iterations.Count)
            {
                return;
            }

            var iteration = iterations[index];
            iterations.RemoveAt(index);
            iteration.Changed -= IterationChanged;
            iteration.LabelChanged -= IterationLabelChanged;
            iteration.Dispose();

            UpdateDataField();
            OnIterationListChanged();
        }

        internal int IndexOf(RepeatGroupIterationModule iteration) => iterations.IndexOf(iteration);

        private void AddIteration(IReadOnlyList<IDataField>? dataFields)
        {
            var iteration = new RepeatGroupIterationModule(this, brickModuleFactory, logicFactory);
            // Added to the list before its sub-modules are built, so their descriptors already
            // carry the iteration's index.
            iterations.Add(iteration);
            iteration.LoadSubModules(dataFields);
            iteration.Changed += IterationChanged;
            iteration.LabelChanged += IterationLabelChanged;
        }

        private void IterationChanged()
        {
            UpdateDataField();
        }

        private void IterationLabelChanged()
        {
            OnIterationListChanged();
        }

        /// <summary>
        /// Without iterations the field is empty, so a required repeat group reports its missing
        /// value.
        /// </summary>
        private void UpdateDataField()
        {
            DataField = iterations.Any()
                ? new RepeatGroupDataField(BrickId)
                {
                    Values = iterations.Select(iteration => iteration.Modules.GetDataFields()).ToList()
                }
                : null;
        }

        private void OnIterationListChanged()
        {
            IterationListChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            foreach (var iteration in iterations)
            {
                iteration.Changed -= IterationChanged;
                iteration.LabelChanged -= IterationLabelChanged;
                iteration.Dispose();
            }
        }
    }
}
