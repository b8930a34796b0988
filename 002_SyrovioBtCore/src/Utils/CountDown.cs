/*
 * Polls the local clock about once a second, passes the remaining time to the tick callback, and
 * calls the elapsed callback once the clock passes EndTimePoint, which ends the loop. EndTimePoint
 * is compared with the current time converted to ticks since DateTime.MinValue. It must therefore
 * be on that same scale, for example DateTime.Now.Ticks plus a duration, not a bare duration. Both
 * Start overloads loop on the _isRunning flag, which Stop clears.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Utils
{
    public class CountDown
    {
        private readonly Action<TimeSpan> _onTick;
        private readonly Action _onTimerElapsed;
        private bool _isRunning;

        public TimeSpan EndTimePoint { get; set; }

        public CountDown(TimeSpan endTimePoint, Action<TimeSpan> onTick, Action onTimerElapsed)
        {
            _onTick = onTick;
            _onTimerElapsed = onTimerElapsed;
            EndTimePoint = endTimePoint;
        }

        /// <summary>
        /// Runs on the caller's context. Remaining time is reported before the elapsed check, so
        /// the last tick receives a negative value. After Stop, the loop ends only when the current
        /// one-second delay finishes.
        /// </summary>
        public async Task Start()
        {
            _isRunning = true;

            while (_isRunning)
            {
                var timerNow = TimeSpan.FromTicks(DateTime.Now.Ticks);
                var timeRemaining = EndTimePoint - timerNow;
                _onTick?.Invoke(timeRemaining);

                if (timerNow > EndTimePoint)
                {
                    _onTimerElapsed?.Invoke();
                    Stop();
                }

                await Task.Delay(1000);
            }
        }

        /// <summary>
        /// Runs the same loop on the thread pool. The token is checked only at the top of each pass
        /// and is not passed to Task.Delay, so cancellation can take up to a second. When it takes
        /// effect, the returned task faults with OperationCanceledException. A normal finish adds a
        /// further 500 delay.
        /// </summary>
        public async Task Start(CancellationToken token)
        {
            await Task.Run( async () =>
            {
                _isRunning = true;

                while (_isRunning)
                {
                    token.ThrowIfCancellationRequested();

                    var timerNow = TimeSpan.FromTicks(DateTime.Now.Ticks);
                    var timeRemaining = EndTimePoint - timerNow;
                    _onTick?.Invoke(timeRemaining);

                    if (timerNow > EndTimePoint)
                    {
                        _onTimerElapsed?.Invoke();
                        Stop();
                    }

                    await Task.Delay(1000);
                }
                
                await Task.Delay(500);
            }, token);
        }

        /// <summary>
        /// Only clears the flag. A running loop notices it after its current delay.
        /// </summary>
        public void Stop()
        {
            _isRunning = false;
        }
    }
}
