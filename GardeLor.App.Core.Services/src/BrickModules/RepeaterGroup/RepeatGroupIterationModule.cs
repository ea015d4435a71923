/*
 * Builds one iteration's sub-modules from the group brick's bricks in LoadSubModules, which the
 * group calls after adding the iteration to its list. Every sub-module with a data field, nested
 * ones included, is watched, and its changes go out as Changed; the group then rebuilds its data
 * field. An optional label formula is watched as well, and its changes go out as LabelChanged.
 * Dispose undoes these subscriptions and disposes the sub-modules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Services.Factories;

namespace GardeLor.App.Core.Services.BrickModules.RepeaterGroup
{
    /// <summary>
    /// One iteration of a repeat group. Its index is its current place in the group, so it
    /// changes when an earlier iteration is deleted, and is -1 once the iteration itself was
    /// deleted.
    /// </summary>
    public sealed class RepeatGroupIterationModule : IRepeatGroupIterationModule, IDisposable
    {
        private readonly RepeatGroupBrickModule repeatGroup;
        private readonly IBrickModuleFactory brickModuleFactory;
        private readonly ILogicFactory logicFactory;
        /// <summary>
        /// Stays the same for the iteration's whole life while Index shifts; the descriptor carries
        /// both.
        /// </summary>
        private readonly Guid iterationId = Guid.NewGuid();
        /// <summary>
        /// Holds exactly the modules subscribed in LoadSubModules, so Dispose can unsubscribe them.
        /// </summary>
        private readonly List<IBrickModuleWithDataField> watchedModules = new List<IBrickModuleWithDataField>();
        private IValueWatcher<string>? labelWatcher;

        public RepeatGroupIterationModule(
            RepeatGroupBrickModule repeatGroup,
            IBrickModuleFactory brickModuleFactory,
            ILogicFactory logicFactory)
        {
            this.repeatGroup = repeatGroup ?? throw new ArgumentNullException(nameof(repeatGroup));
            this.brickModuleFactory = brickModuleFactory ?? throw new ArgumentNullException(nameof(brickModuleFactory));
            this.logicFactory = logicFactory ?? throw new ArgumentNullException(nameof(logicFactory));
        }

        /// <summary>
        /// Looked up in the group's list on every read, never stored.
        /// </summary>
        public int Index => repeatGroup.IndexOf(this);

        /// <summary>
        /// The label comes from the brick's label formula when it has one and gives a value,
        /// otherwise from its item label and the iteration's number.
        /// </summary>
        public string? Label
        {
            get
            {
                var calculatedLabel = labelWatcher?.Value;
                // Example: with ItemLabel "Room" and Index 1 the label is "Room 2"; with an empty
                // ItemLabel, Trim leaves "2".
                return string.IsNullOrWhiteSpace(calculatedLabel)
                    ? $"{repeatGroup.Brick.ItemLabel} {Index + 1}".Trim()
                    : calculatedLabel;
            }
        }

        /// <summary>
        /// Only active modules are checked, so an iteration without any active module counts as
        /// valid.
        /// </summary>
        public bool IsValid => Modules
            .GetActiveChildModulesRecursive<IBrickModuleWithDataField>()
            .All(module => module.IsValid);

        public bool NotVirgin { get; set; }

        public List<IBrickModule> Modules { get; } = new List<IBrickModule>();

        public IReadOnlyList<IBrickModule> ChildModules => Modules;

        public IModule Parent => repeatGroup;

        /// <summary>
        /// A new descriptor is built on each read from the current Index.
        /// </summary>
        public IterationModuleDescriptor ModuleDescriptor =>
            new IterationModuleDescriptor(Index, iterationId, repeatGroup.ModuleDescriptor);

        IModuleDescriptor IModule.ModuleDescriptor => ModuleDescriptor;

        /// <summary>
        /// Raised when a value within the iteration changed.
        /// </summary>
        internal event Action Changed;

        internal event Action LabelChanged;

        public void LoadSubModules(IReadOnlyList<IDataField>? dataFields = null)
        {
            // ToList runs the factory's sequence once before the modules are added.
            Modules.AddRange(brickModuleFactory.CreateBrickModules(repeatGroup.Brick.Bricks, this, dataFields).ToList());

            // Recursive, so a change in a nested module also reaches the group.
            foreach (var module in Modules.GetChildModulesRecursive<IBrickModuleWithDataField>())
            {
                module.DataFieldChanged += OnChanged;
                watchedModules.Add(module);
            }

            var labelFormula = repeatGroup.Brick.ItemLabelSource?.ValueFormula;
            if (labelFormula != null)
            {
                labelWatcher = logicFactory.CreateValueWatcher<string>(labelFormula, this);
                // The factory may give no watcher, and the label then falls back to the item label
                // and number.
                if (labelWatcher != null)
                {
                    labelWatcher.ValueChanged += OnLabelChanged;
                }
            }
        }

        private void OnChanged()
        {
            // Any change in a watched module sets NotVirgin, and it is never reset here.
            NotVirgin = true;
            Changed?.Invoke();
        }

        private void OnLabelChanged() => LabelChanged?.Invoke();

        public void Dispose()
        {
            foreach (var module in watchedModules)
            {
                module.DataFieldChanged -= OnChanged;
            }

            watchedModules.Clear();

            if (labelWatcher != null)
            {
                labelWatcher.ValueChanged -= OnLabelChanged;
            }

            // The modules are disposed but stay in the list.
            foreach (var disposable in Modules.OfType<IDisposable>())
            {
                disposable.Dispose();
            }
        }
    }
}
