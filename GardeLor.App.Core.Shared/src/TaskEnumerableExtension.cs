/*
 * Lets a sequence of tasks be awaited in fluent style. Each overload throws ArgumentNullException
 * on a null sequence and otherwise passes it to Task.WhenAll. The generic form returns the results
 * in the order of the sequence.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Shared
{
    public static class TaskEnumerableExtension
    {
        public static Task<T[]> WhenAll<T>(this IEnumerable<Task<T>> tasks)
        {
            if (tasks == null) throw new ArgumentNullException(nameof(tasks));

            return Task.WhenAll(tasks);
        }

        public static Task WhenAll(this IEnumerable<Task> tasks)
        {
            if (tasks == null) throw new ArgumentNullException(nameof(tasks));

            return Task.WhenAll(tasks);
        }
    }
}
