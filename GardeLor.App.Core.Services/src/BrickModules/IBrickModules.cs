/*
 * Declares interfaces that brick modules build on top of IBrickModule, such as photo, calculation,
 * single-value, group, section and report-mail modules. The group and section containers each
 * carry a token descriptor.
 */
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Shared;
using System.Collections.Generic;

namespace GardeLor.App.Core.Services.BrickModules
{
    public interface IBrickModuleWithPhotoView : IBrickModule
    {
        string FilePath { get; }
    }
    public interface ICalculatable<T> : IBrickModuleWithDataField, IBrickModuleWithValidation
    {
        /// <summary>
        /// Calculatable modules must also have a data field and validation, so an implementer
        /// provides both as well as the typed calculation.
        /// </summary>
        void UpdateDataField();
        Calculation.Calculation<T> Calculation { get; }
    }
    /// <summary>
    /// Stands apart from IBrickModule, so any type can expose one value that can be read and set.
    /// </summary>
    public interface ISingleValueBrickModules<TValue>
    {
        TValue Value { get; set; }
    }

    public interface IGroupBrickModule : IBrickModuleWithValidation, IContainerModule
    {
        bool IsVirgin { get; set; }
        bool DisplayOnOwnPage { get; }
        bool IsEmphasized { get; }
        TokenDescriptor SmapToken { get; }
    }

    public interface ISectionBrickModule : IBrickModule, IContainerModule
    {
        TokenDescriptor SmapToken { get; }
    }

    public interface ISendReportMailBrickModule : IBrickModule
    {
        /// <summary>
        /// The recipients are exposed as a read-only list, so callers cannot change them through
        /// this interface.
        /// </summary>
        IReadOnlyList<Email> Recipients { get; }
        string Subject { get; }
        string Body { get; }
    }
}
