/*
 * Wraps the Plugin.Geolocator singleton to fetch one position fix, and also exposes the shared
 * EcgLocation table and a UTC offset formatter. GetCurrentLocationAsync starts the listener if it
 * is not running, takes the first PositionChanged event within the timeout, then unsubscribes and
 * stops listening in a finally block. It yields null when geolocation is unavailable or disabled,
 * or when no event arrives in time.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

namespace Syrovio.TFTBackend.LocationService
{
    public class GeoLocationService :Contracts.ILocationService
    {

        #region Variable Declarations
        private IGeolocator _locator;
        #endregion

        #region Construstor
        /// <summary>
        /// Class Constructor
        /// </summary>
        public GeoLocationService()
        {
            // Cross-platform singleton, so every instance of this service drives the same locator.
            _locator = CrossGeolocator.Current;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Get the current location.
        /// </summary>
        /// <param name="timeoutInMilliSeconds">The duration in Mileseconds</param>
        /// <param name="desiredAccuracy">Accuracy </param>
        /// <returns>Returns the position </returns>
        public async Task<Position> GetCurrentLocationAsync(int timeoutInMilliSeconds = 10000, double desiredAccuracy = 5000)
        {
            var tcs = new TaskCompletionSource<Position>();
            // A single Position object that the handler fills in place from the first event.
            var result = new Position();
            _locator.DesiredAccuracy = desiredAccuracy;
            if (!_locator.IsGeolocationAvailable)
            {
                Logger.TaggedError("GeolocatorPlugin", "Geolocation is not available on this device");
                return null;
            }
            if (!_locator.IsGeolocationEnabled)
            {
                Logger.TaggedError("GeolocatorPlugin", "Geolocation is not enabled on this device");
                return null;
            }
            EventHandler<PositionEventArgs> handler = null;
            try
            {
                if (!_locator.IsListening)
                {
                    // The arguments go to the plugin's StartListeningAsync as minimum time,
                    // minimum distance and heading off.
                    await _locator.StartListeningAsync(1, 1, false);
                }

                // The handler detaches itself on the first event so that later events cannot
                // overwrite result, and TrySetResult makes any second completion a no-op.
                handler = (sender, e) =>
                {
                    result.Timestamp = e.Position.Timestamp;
                    result.Latitude = e.Position.Latitude;
                    result.Longitude = e.Position.Longitude;
                    result.Accuracy = e.Position.Accuracy;
                    _locator.PositionChanged -= handler;
                    tcs.TrySetResult(result);
                };

                _locator.PositionChanged += handler;

                // ContinueWith swallows the request's own result, fault or cancellation; the fix
                // is taken only from PositionChanged.
                await _locator.GetPositionAsync(timeoutInMilliSeconds).ContinueWith(t => { });
                await Task.WhenAny(tcs.Task, Task.Delay(timeoutInMilliSeconds));
                // If no event arrived during the extra wait, this completes the task with null; if
                // one did, it does nothing.
                tcs.TrySetResult(null);

            }
            catch (Exception e)
            {
                Logger.Trace("Unable to get location, may need to increase timeout. Exception: " + e.Message);
                // Unless the task has already completed, the exception leaves it faulted, so the
                // Result read below rethrows it wrapped in an AggregateException.
                tcs.TrySetException(e);
            }
            finally
            {
                // Removes the handler again in case no event fired; removing a delegate that is
                // not attached does nothing.
                if (handler != null)
                {
                    _locator.PositionChanged -= handler;
                }
                // Stops the listener whenever it is running, including one started before this
                // call.
                if (_locator.IsListening)
                {
                    await _locator.StopListeningAsync();
                }
            }

            // Every path through the try and catch completes the task first, so Result does not
            // block here.
            return tcs.Task.Result;

        }

        /// <summary>
        /// Gets the stored locations.
        /// </summary>
        /// <returns>Return all the location Values.</returns>
        public List<EcgLocation.Location> GetLocations()
        {
            // Returns the shared static list itself, not a copy.
            return EcgLocation.Locations;
        }

        /// <summary>
        /// Gets the Timezone from the Timespan
        /// </summary>
        /// <param name="offset">Duration Value</param>
        /// <returns>Timezone value in string format</returns>
        public string GetTimeZoneUtcString(TimeSpan offset)
        {
            const string utc = "UTC";
            // Catches offsets under a minute, such as −30 s, which would otherwise print as
            // "UTC-00:00".
            if (offset.Hours == 0 && offset.Minutes == 0)
            {
                return utc + "+00:00";
            }
            // The custom hh\:mm format leaves out the sign, so it is added separately: −5:30 gives
            // "UTC-05:30". Offsets of a day or more lose the day part.
            return utc + (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString(@"hh\:mm");
        }

        /// <summary>
        /// To Get the location enabled flag
        /// </summary>
        public bool IsLocationAvailable
        {
            // True only when the device has geolocation and it is switched on; in the other cases
            // GetCurrentLocationAsync returns null before it tries.
            get { return _locator.IsGeolocationAvailable && _locator.IsGeolocationEnabled; }
        }
        #endregion
    }
}
