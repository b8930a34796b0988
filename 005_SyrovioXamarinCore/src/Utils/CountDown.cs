/*
 * Counts down to an absolute end time, passing the time left to a tick callback about once a
 * second and firing an elapsed callback once that time has passed. Both start overloads share the
 * running flag that Stop clears.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Syrovio.Xamarin.Core.Utils
{
    public class CountDown
    {
        private readonly Action<TimeSpan> _onTick;
        private readonly Action _onTimerElapsed;

        private bool _isRunning;

        /// <summary>
        /// Holds the ticks of a local DateTime, since each loop compares it with
        /// TimeSpan.FromTicks(DateTime.Now.Ticks); for example
        /// TimeSpan.FromTicks(DateTime.Now.AddMinutes(5).Ticks) counts five minutes. It is read
        /// again on every pass, so changing it while running moves the end.
        /// </summary>
        public TimeSpan EndTimePoint { get; set; }

        public CountDown(TimeSpan endTimePoint, Action<TimeSpan> onTick, Action onTimerElapsed)
        {
            _onTick = onTick;
            _onTimerElapsed = onTimerElapsed;
            EndTimePoint = endTimePoint;
        }

        public async Task Start()
        {
            _isRunning = true;

            while (_isRunning)
            {
                var nowTimePoint = TimeSpan.FromTicks(DateTime.Now.Ticks);
                var timeLeft = EndTimePoint - nowTimePoint;

                // The tick comes before the elapsed check, so the last tick reports a negative
                // time left.
                _onTick?.Invoke(timeLeft);

                if(nowTimePoint > EndTimePoint)
                {
                    _onTimerElapsed?.Invoke();

                    Stop();
                }

                await Task.Delay(1000);
            }
        }

        public async Task Start(CancellationToken token)
        {
            // The loop runs on the thread pool, so both callbacks are called there. Cancellation
            // surfaces as an OperationCanceledException from the returned task.
            await Task.Run(async () =>
            {
                _isRunning = true;

                while (_isRunning)
                {
                    token.ThrowIfCancellationRequested();

                    var nowTimePoint = TimeSpan.FromTicks(DateTime.Now.Ticks);
                    var timeLeft = EndTimePoint - nowTimePoint;

                    _onTick?.Invoke(timeLeft);

                    if (nowTimePoint > EndTimePoint)
                    {
                        _onTimerElapsed?.Invoke();
                        Stop();
                    }

                    await Task.Delay(1000);
                }

                // Hack: let UI to show 0 instead of close window
                await Task.Delay(500);
            }, token);
        }

        /// <summary>
        /// Clears the flag only, so a running loop ends after its current one-second delay.
        /// </summary>
        public void Stop()
        {
            _isRunning = false;
        }
    }
}
