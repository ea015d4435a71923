/*
 * Passes on only the non-null elements of an observable; for a non-nullable value type the null
 * comparison is always true, so nothing is dropped.
 */
using System;
using System.Reactive.Linq;
using GardeLor.App.Core.Shared;

namespace GardeLor.App.Core.Runtime
{
    public static class ObservableExtension
    {
        public static IObservable<TSource> IgnoreNull<TSource>(this IObservable<TSource> observable)
        {
            if (observable == null)
            {
                throw new ArgumentNullException(nameof(observable));
            }

            return observable.Where(source => source != null)
                .Select(source => source);
        }
    }
}
