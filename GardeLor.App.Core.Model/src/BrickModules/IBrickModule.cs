/*
 * Declares the module contracts as layers of inheritance. A brick module exposes its brick, record
 * id, activity and visibility. A validating module adds validity, an error text and a change
 * event. A data-field module adds the field that holds its value. Container modules list their
 * child brick modules.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Data.DataRecord.Error;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.Definition.Logic;

namespace GardeLor.App.Core.Model.BrickModules
{
    [PublicAPI]


    public interface IBrickModule : IModule
    {
        [NotNull]
        AbstractBrick Brick { get; }

        Guid DataRecordId { get; }

        bool IsActive { get; }
        bool IsVisible { get; }
        bool IsWithinVisibleGroup { get; set; }

        /// <summary>
        /// Null means no rule is attached. The setter lets a rule from ILogicFactory.CreateRule be
        /// attached after the module exists.
        /// </summary>
        [CanBeNull]
        BrickIsActiveRule IsActiveRule { get; set; }

        event EventHandler IsActiveChanged;
    }

    [UsedImplicitly]
    [PublicAPI]
    public interface IBrickModuleWithDataField : IBrickModuleWithValidation
    {

        [NotNull]
        IDataField DataField { get; }

        void ClearWithoutSaving();

        bool IsValueEmpty { get; }

        event Action DataFieldChanged;

    }

    [UsedImplicitly]
    [PublicAPI]
    public interface IBrickModuleWithValidation : IBrickModule
    {

        bool IsValid { get; }

        [NotNull]
        string SingleErrorText();

        event Action BrickModuleChanged;
    }

    [PublicAPI]
    public interface IContainerModule : IModule
    {
        [NotNull]
        IReadOnlyList<IBrickModule> ChildModules { get; }
    }
}
