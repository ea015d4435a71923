/*
 * Date comparison definition. The inherited key "ct_" plus "date" gives "ct_date", the same key
 * its attribute pairs with LocalDateCompareWatcher.
 */
using System.Diagnostics.CodeAnalysis;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Shared.Ensure;

namespace GardeLor.App.Core.Model.Definition.Logic.Conditions
{
    [ValueTypeBase.Implementation("ct_date", typeof(LocalDateCompareWatcher))]
    public class LocalDateCompareCondition : CompareConditionBase
    {
        public override string CompareType => "date";
    }
}
