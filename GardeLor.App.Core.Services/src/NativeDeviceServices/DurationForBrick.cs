/*
 * Immutable pairing of a brick-and-iteration id string with a NodaTime Duration. Only the id is
 * checked for null, since Duration is a value type.
 */
using System;
using NodaTime;

namespace GardeLor.App.Core.Services.NativeDeviceServices
{
    public class DurationForBrick
    {
        public DurationForBrick(string brickAndIterationId, Duration duration)
        {
            if (brickAndIterationId == null) throw new ArgumentNullException(nameof(brickAndIterationId));

            BrickAndIterationId = brickAndIterationId;
            Duration = duration;
        }

        public Duration Duration { get; }
        public string BrickAndIterationId { get; }
    }
}
