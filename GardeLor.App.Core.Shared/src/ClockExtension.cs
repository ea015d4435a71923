/*
 * An extension that returns the clock's current instant and throws ArgumentNullException when the
 * clock is null.
 */
using System;
using NodaTime;

namespace GardeLor.App.Core.Shared
{
    public static class ClockExtension
    {
        public static Instant Now(this IClock clock)
        {
            if (clock == null)
            {
                throw new ArgumentNullException(nameof(clock));
            }

            return clock.GetCurrentInstant();
        }
    }
}
