/*
 * Definition node holding a fixed Period, registered as "period" and evaluated by
 * PeriodValueWatcher.
 */
using NodaTime;
using Newtonsoft.Json;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    [ValueTypeBase.ImplementationAttribute("period", typeof(PeriodValueWatcher))]
    public class PeriodValue : ValueType
    {
        public Period Value { get; set; }

        public override string Type => "period";
    }
}
