// Stand-in for the phone's main (UI) thread and its message loop: one thread runs the posted actions in order, and
// async continuations of code that runs on it come back onto it (it is that thread's SynchronizationContext).
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace ConsoleHost
{
    public sealed class MainLoop : SynchronizationContext
    {
        private readonly Thread _thread;

        public MainLoop(Thread thread)
        {
            this._thread = thread;
        }

        /// <summary>The posted actions, in order.</summary>
        public BlockingCollection<Action> Queue { get; } = new BlockingCollection<Action>();

        /// <summary>When the last action that was not a timer tick was posted or run, or an input line handled (Environment.TickCount64).</summary>
        public long LastActivity { get; set; }

        /// <summary>As <see cref="LastActivity"/>, animation ticks left out.</summary>
        public long LastWork { get; set; }

        public bool IsMainThread => Thread.CurrentThread == this._thread;

        /// <param name="activity">False for a timer tick: it does not hold back input.</param>
        /// <param name="work">False for an animation tick: it holds back input for a short while only.</param>
        public void Post(Action action, bool activity = true, bool work = true)
        {
            if (activity)
                this.Touch(work);
            this.Queue.Add(activity ? () => { this.Touch(work); action(); } : action);
        }

        public void Touch(bool work = true)
        {
            this.LastActivity = Environment.TickCount64;
            if (work)
                this.LastWork = this.LastActivity;
        }

        public override void Post(SendOrPostCallback d, object state) => this.Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (this.IsMainThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                this.Post(() =>
                {
                    try { d(state); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
                if (error != null)
                    throw error;
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs one posted action, waiting up to <paramref name="timeoutMs"/> for it; false if none came.</summary>
        public bool RunOne(int timeoutMs)
        {
            if (!this.Queue.TryTake(out var action, timeoutMs))
                return false;
            Run(action);
            return true;
        }

        public static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                // On the phone an exception on the main thread ends the app; here it is shown and the loop goes on.
                Console.Error.WriteLine("(unhandled exception on the main thread: " + e + ")");
            }
        }
    }
}
