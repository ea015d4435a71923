/*
 * Flattens value watchers into one sequence of T, taking single values and list values alike and
 * filling unmatched watchers with default(T).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Model.Definition.Logic.Values;

namespace GardeLor.App.Core.Model
{
    public static class ValueWatcherExtension
    {
        public static IEnumerable<T> GetValues<T>(this IEnumerable<IValueWatcher> valueWatchers)
        {
            if (valueWatchers == null)
            {
                throw new ArgumentNullException(nameof(valueWatchers));
            }

            return valueWatchers.SelectMany(GetValues<T>);
        }

        private static IEnumerable<T> GetValues<T>(this IValueWatcher valueWatcher)
        {
            // Case order matters: a watcher implementing both interfaces is read as a single
            // value. For int, watchers holding 5, [1, 2] and a string give 5, 1, 2, 0.
            switch (valueWatcher)
            {
                case IValueWatcher<T> watcher:
                    return new List<T> {watcher.Value};
                
                case IValueWatcher<IEnumerable<T>> watcher:
                    if (watcher.Value != null)
                    {
                        return watcher.Value;
                    }
                    break;
            }

            // Reached for a null list, a null watcher or a non-matching type, each adding one
            // default entry.
            return new List<T> {default};
        }
    }
}
