/*
 * Gets the current position asynchronously, by default with a 10000 ms timeout and a 5000 m
 * accuracy. It also formats a UTC offset as a string.
 */
using System;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Syrovio.TFTBackend.LocationService.Contracts
{
    public interface ILocationService
    {
        Task<Position> GetCurrentLocationAsync(int timeoutInMilliSeconds = 10000, double desiredAccuracyInMeters = 5000);
        string GetTimeZoneUtcString(TimeSpan offset);
        bool IsLocationAvailable { get; }
    }
}
