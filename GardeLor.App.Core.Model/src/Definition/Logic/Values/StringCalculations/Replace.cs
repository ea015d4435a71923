/*
 * Replaces every occurrence of a search text in a base text, reading base, search and replacement
 * from the first three inputs in that order; a null value or a non-string watcher at any of them
 * gives null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Shared.IoC;
namespace GardeLor.App.Core.Model.Definition.Logic.Values.StringCalculations
{
    [Service(typeof(IStringCalculation), StringCalculation.OperationEnum.Replace)]
    public class Replace : IStringCalculation
    {
        public string? Calculate(IEnumerable<IValueWatcher> watchers)
        {
            if (watchers == null) throw new ArgumentNullException(nameof(watchers));

            var watcherList = watchers.ToList();
            var baseString = (watcherList[0] as IValueWatcher<string?>)?.Value;

            if (baseString == null) return null;

            var searchText = (watcherList[1] as IValueWatcher<string?>)?.Value;

            if (searchText == null) return null;

            var replaceText = (watcherList[2] as IValueWatcher<string?>)?.Value;

            if (replaceText == null) return null;

            // An empty search text would make string.Replace throw, so it is handled here: a
            // non-empty base comes back unchanged, and an empty base yields the replacement, e.g.
            // base "", search "", replacement "x" gives "x".
            if (string.IsNullOrEmpty(searchText))
            {
                if (!string.IsNullOrEmpty(baseString)) return baseString;

                return replaceText;
            }

            // Matching is ordinal and case-sensitive.
            return baseString.Replace(searchText, replaceText);
        }
    }
}
