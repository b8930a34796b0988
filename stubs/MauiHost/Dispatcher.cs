// Stand-in for the Android dispatcher of MAUI (IDispatcherProvider, IDispatcher, IDispatcherTimer): every thread's
// dispatcher is the main loop's, and its timers tick on the main loop.
using ConsoleHost;
using System;
using System.Threading;
using Microsoft.Maui.Dispatching;

namespace MauiHost
{
    /// <summary>
    /// Each delay and timer interval is counted by a thread-pool timer whose callback only posts
    /// the action to the main loop, where it then runs.
    /// </summary>
    internal sealed class Dispatcher : IDispatcher, IDispatcherProvider
    {
        private readonly MainLoop _loop;

        public Dispatcher(MainLoop loop)
        {
            this._loop = loop;
        }

        public bool IsDispatchRequired => !this._loop.IsMainThread;

        /// <summary>
        /// MAUI on Android gives null for a thread without a looper; here every thread gets this
        /// main-loop dispatcher.
        /// </summary>
        public IDispatcher GetForCurrentThread() => this;

        public bool Dispatch(Action action)
        {
            this._loop.Post(action);
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                timer.Dispose();
                this._loop.Post(action);
            });
            timer.Change(delay, Timeout.InfiniteTimeSpan);
            return true;
        }

        public IDispatcherTimer CreateTimer() => new LoopTimer(this._loop);

        private sealed class LoopTimer : IDispatcherTimer
        {
            private readonly MainLoop _loop;
            private Timer _timer;

            public LoopTimer(MainLoop loop)
            {
                this._loop = loop;
            }

            public TimeSpan Interval { get; set; }

            public bool IsRepeating { get; set; } = true;

            public bool IsRunning => this._timer != null;

            public event EventHandler Tick;

            public void Start()
            {
                this.Stop();
                var timer = new Timer(_ => this._loop.Post(() => this.OnTick(), activity: false));
                this._timer = timer;
                timer.Change(this.Interval, Timeout.InfiniteTimeSpan);
            }

            public void Stop()
            {
                this._timer?.Dispose();
                this._timer = null;
            }

            private void OnTick()
            {
                var timer = this._timer;
                if (timer == null)
                    return;
                this.Tick?.Invoke(this, EventArgs.Empty);
                if (this.IsRepeating && this._timer == timer)
                    timer.Change(this.Interval, Timeout.InfiniteTimeSpan);
                else if (this._timer == timer)
                    this.Stop();
            }
        }
    }
}
