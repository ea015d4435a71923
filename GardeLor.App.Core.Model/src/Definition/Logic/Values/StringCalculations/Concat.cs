/*
 * Strategy for the Concat operation of StringCalculation, registered for that Op with a new
 * instance each time. It joins the string values of the watchers end to end, in list order, with
 * no separator.
 */
using System;
using System.Collections.Generic;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.StringCalculations
{
    [Service(
        typeof(IStringCalculation), StringCalculation.OperationEnum.Concat,
        ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class Concat : IStringCalculation
    {
        public string Calculate(IEnumerable<IValueWatcher> watchers)
        {
            if (watchers == null)
                throw new ArgumentNullException(nameof(watchers));
            return string.Concat(watchers.GetValues<string>());
        }
    }
}
