/*
 * Builds one string from the values of several watchers.
 */
using System.Collections.Generic;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.StringCalculations
{
    public interface IStringCalculation
    {
        string Calculate(IEnumerable<IValueWatcher> watchers);
    }
}
