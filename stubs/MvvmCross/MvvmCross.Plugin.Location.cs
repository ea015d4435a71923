// Stand-in for the unserved library MvvmCross: only the members GardeLor calls, written from its callers.
#nullable enable annotations
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace MvvmCross.Plugin.Location
{
    /// <summary>
    /// MvvmCross's MvxCoordinates also has heading and speed with their accuracies; this stub keeps
    /// only position, altitude and accuracies.
    /// </summary>
    public class MvxCoordinates { public double Latitude { get; set; } public double Longitude { get; set; } public double? Altitude { get; set; } public double? Accuracy { get; set; } public double? AltitudeAccuracy { get; set; } }
    public class MvxGeoLocation { public MvxCoordinates Coordinates { get; set; } = new(); public DateTimeOffset Timestamp { get; set; } }
    public enum MvxLocationErrorCode { ServiceUnavailable, PermissionDenied, PositionUnavailable, Timeout }
    public class MvxLocationError { public MvxLocationError(MvxLocationErrorCode code) { Code = code; } public MvxLocationErrorCode Code { get; } }
    public enum MvxLocationAccuracy { Fine, Coarse }
    public class MvxLocationOptions { public MvxLocationAccuracy Accuracy { get; set; } public TimeSpan TimeBetweenUpdates { get; set; } public int MovementThresholdInM { get; set; } }
}
