using Newtonsoft.Json;
using GardeLor.App.Core.Model.BrickModules;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using GardeLor.App.Core.Shared.Converter;
using GardeLor.App.Core.Shared.Ensure;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    /// <summary>
    /// JSON with type "if"; the watcher is open generic, so it is closed over the result type at
    /// the point it is requested.
    /// </summary>
    [ValueTypeBase.ImplementationAttribute("if", typeof(IfOperationWatcher<>))]
    public class IfOperation : ValueType
    {
        public enum OperationEnum
        {
            If
        }

        /// <summary>
        /// the logic condition
        /// </summary>
        public ValueTypeBase If { get; set; }

        /// <summary>
        /// the value if the condition is true
        /// </summary>
        public ValueTypeBase Then { get; set; }

        /// <summary>
        /// the value of the condition is false
        /// </summary>
        public ValueTypeBase Else { get; set; }

        public override string Type => "if";
    }
}
