/*
 * Wraps one value formula, a ValueTypeBase tree that its type-string converter builds from JSON
 * and a value watcher evaluates.
 */
using NodaTime;
using Newtonsoft.Json;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.Definition.Logic;
using GardeLor.App.Core.Model.Definition.Logic.Values;


namespace GardeLor.App.Core.Model.Definition.Logic
{
    /// <summary>
    /// Calculation Property in Edit Form
    /// </summary>
    public class CalculationProperty
    {
        public ValueTypeBase ValueFormula { get; set; }
    }
}
