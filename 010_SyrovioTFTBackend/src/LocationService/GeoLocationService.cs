/*
 * Implements ILocationService on top of the Geolocator plugin's shared CrossGeolocator.Current
 * instance and also exposes the static EcgLocation table. GetCurrentLocationAsync checks that
 * geolocation is available and enabled, then starts listening. It attaches a one-shot
 * PositionChanged handler that fills a Position and completes a TaskCompletionSource. It then
 * prods the plugin with GetPositionAsync and races that completion against a timeout. The handler
 * is kept in a field so the timeout path can detach it, which means overlapping calls share both
 * that field and the locator.
 */
using MvvmCross.Logging;
using Syrovio.TFTBackend.LocationService.Contracts;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrovio.TFTBackend.LocationService
{
    public class GeoLocationService : ILocationService
    {
        /// <summary>
        /// Initializing the Geolocation object.
        /// </summary>
        public GeoLocationService()
        {
            _locator = CrossGeolocator.Current;
        }

        /// <summary>
        /// Gets the current location of the user.
        /// </summary>
        /// <param name="timeoutInMilliSeconds">timeout before kill thread when get location</param>
        /// <param name="desiredAccuracy">accuracy required in location object</param>
        /// <returns></returns>
        public async Task<Position> GetCurrentLocationAsync(int timeoutInMilliSeconds = 10000, double desiredAccuracy = 5000)
        {
            // Completed by the handler on the first position event, or faulted by the catch block;
            // the caller's result comes from here.
            TaskCompletionSource<Position> tcs = new TaskCompletionSource<Position>();
            Position result = new Position();

            _locator.DesiredAccuracy = desiredAccuracy;

            // Unavailable or disabled geolocation is logged and reported to the caller as null,
            // not as an exception.
            if (!_locator.IsGeolocationAvailable)
            {
                Logger.TaggedError("GeolocatorPlugin",
                    "Geolocation is not available on this device");
                return null;
            }

            if (!_locator.IsGeolocationEnabled)
            {
                Logger.TaggedError("GeolocatorPlugin", "Geolocation is not enabled on this device");
                return null;
            }

            try
            {

                if (!_locator.IsListening)
                {
                    // The interval is new TimeSpan(10000), which is 10000 ticks or one
                    // millisecond, and the minimum distance is 1.
                    await _locator.StartListeningAsync(new TimeSpan(10000), 1, false);
                }

                // One-shot handler: it unsubscribes itself before completing, and TrySetResult
                // makes any later completion attempt a no-op instead of throwing. It then stops
                // listening.
                handler = async (sender, e) =>
                {
                    result.Timestamp = e.Position.Timestamp;
                    result.Latitude = e.Position.Latitude;
                    result.Longitude = e.Position.Longitude;
                    result.Accuracy = e.Position.Accuracy;
                    _locator.PositionChanged -= handler;
                    tcs.TrySetResult(result);
                    await _locator.StopListeningAsync();
                };

                // Subscribed after listening has started. The GetPositionAsync call that follows
                // gets the caller's timeout converted to ticks (10000 ms gives 100,000,000 ticks,
                // which is 10 s). Its empty continuation means that call's own result or failure
                // is never used.
                _locator.PositionChanged += handler;

                //this line is required,else it wont trigger PositionChanged.
                await _locator.GetPositionAsync(new TimeSpan(timeoutInMilliSeconds * TimeSpan.TicksPerMillisecond)).ContinueWith(t =>
                {
                });


            }
            catch (Exception ex)
            {

                Logger.Trace("Unable to get location, may need to increase timeout. Exception: " + ex.Message);
                // Faulting tcs makes the WhenAny below finish at once, so this exception reaches
                // the caller through the final await.
                tcs.SetException(ex);
            }
            // This waits a further full timeout after GetPositionAsync has returned, so the whole
            // call can take about twice timeoutInMilliSeconds before it gives up.
            if (await Task.WhenAny(tcs.Task, Task.Delay(timeoutInMilliSeconds)) != tcs.Task)
            {
                // Detaching first stops a late event from filling result after null has already
                // been returned.
                _locator.PositionChanged -= handler;
                await _locator.StopListeningAsync();
                return null;
            }
            return await tcs.Task;
        }

        public List<EcgLocation.Location> GetLocations()
        {
            // Returns the shared static list itself, so changes the caller makes are also seen by
            // EcgLocation.GetSelectedLocation.
            return EcgLocation.Locations;
        }

        /// <summary>
        /// Converts the Offset value to the UTC format
        /// </summary>
        /// <param name="offset"></param>
        /// <returns></returns>
        public string GetTimeZoneUtcString(TimeSpan offset)
        {
            const string utc = "UTC";
            // TimeSpan's "hh" format drops the sign, so the sign is added by hand; for example,
            // -5:30 gives "UTC-05:30". Days and seconds are ignored, and anything under a minute,
            // such as -30 seconds, comes out as "UTC+00:00" through this early return.
            if (offset.Hours == 0 && offset.Minutes == 0) return utc + "+00:00";
            return utc + (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString("hh\\:mm");
        }

        #region Properties and Attributes
        public bool IsLocationAvailable
        {
            get => (_locator.IsGeolocationAvailable && _locator.IsGeolocationEnabled) ? true : false;
        }

        private IGeolocator _locator;
        /// <summary>
        /// Kept as a field so the timeout path can unsubscribe the same delegate; each call
        /// replaces it.
        /// </summary>
        private EventHandler<PositionEventArgs> handler = null;
        #endregion
    }
}
