/*
 * Finds the device location as an observable, given an accuracy and a timeout; the values it emits
 * may be null.
 */
using MvvmCross.Plugin.Location;
using System;

namespace GardeLor.App.Core.Services.BrickWorker.Location
{
    public interface ILocationService
    {
        IObservable<MvxGeoLocation?> Locate(double accuracy, TimeSpan timeout);
    }
}
