/*
 * Strategy for the Join operation of StringCalculation. The first watcher's value is the
 * separator, and it is placed between all the remaining values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.StringCalculations
{
    [Service(
        typeof(IStringCalculation), StringCalculation.OperationEnum.Join,
        ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class Join : IStringCalculation
    {
        public string Calculate(IEnumerable<IValueWatcher> watchers)
        {
            if (watchers == null)
                throw new ArgumentNullException(nameof(watchers));

            var values = watchers.GetValues<string>().ToList();
            // Example: values [", ", "a", "b"] give "a, b". An empty watcher list leaves a null
            // separator, which string.Join treats as empty, so the result is "".
            return string.Join(values.FirstOrDefault(), values.Skip(1));
        }
    }
}
