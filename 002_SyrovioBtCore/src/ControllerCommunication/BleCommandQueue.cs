/*
 * Runs BLE operations strictly one at a time, in enqueue order, and gives each caller a task that
 * ends with the operation's result, its exception or a timeout. Enqueuing wraps the task factory
 * in a command, queues it and calls TryExecute. TryExecute's lock-guarded busy flag lets only one
 * pass run; each pass runs one command, waits for it with a timeout and then starts the next pass.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ControllerCommunication
{
    public class BleCommandQueue : IBleCommandQueue
    {
        #region Fields

        private readonly ConcurrentQueue<IBleCommand> _queue = new ConcurrentQueue<IBleCommand>();
        private readonly object _lock = new object();
        /// <summary>
        /// Guarded by _lock; an enqueue while a command runs finds it set, so it only queues and
        /// returns.
        /// </summary>
        private bool _isBusy;
        /// <summary>
        /// Volatile because AwaitAll reads it on other threads while TryExecute writes it.
        /// </summary>
        private volatile IBleCommand _currentCommand;
        private bool _shouldInvokeOnMainThread;
        private bool _enableGlobalTimeout;
        private int _globalTimeout;

        #endregion

        #region Constructor

        public BleCommandQueue(
            bool enableGlobalTimeout = false,
            int globalTimeout = 5000,
            bool shouldInvokeOnMainThread = true)
        {
            _enableGlobalTimeout = enableGlobalTimeout;
            _globalTimeout = globalTimeout;
            _shouldInvokeOnMainThread = shouldInvokeOnMainThread;
        }

        #endregion

        #region Public Methods

        public void EnableGlobalTimeout(bool enable = false, int globalTimeout = 5000)
        {
            _enableGlobalTimeout = enable;
            _globalTimeout = globalTimeout;
        }

        public void InvokeOnMainThread(bool shouldInvokeOnMainThread = true)
        {
            _shouldInvokeOnMainThread = shouldInvokeOnMainThread;
        }

        /// <summary>
        /// Awaits a snapshot of the queued commands plus the running one. Later enqueues are not
        /// included, and the task faults if any included command failed or timed out.
        /// </summary>
        public Task AwaitAll()
        {
            var current = _currentCommand;
            var tasks = _queue.Select(q => q.Task).ToList();
            if (current != null)
                tasks.Add(current.Task);
            return Task.WhenAll(tasks);
        }

        /// <summary>
        /// The wrapped factory resolves to true, and the caller receives that Task&lt;bool&gt;
        /// typed as a plain Task.
        /// </summary>
        public Task EnqueueCommand(
            Func<Task> taskConstructor,
            string name = "",
            int commandTimeout = 5000)
        {
            var bleCommand = new BleCommand(
                taskConstructor,
                name,
                commandTimeout);
            EnqueueCommand(bleCommand);

            return bleCommand.TypedTask;
        }

        public Task<T> EnqueueCommand<T>(
            Func<Task<T>> taskConstructor,
            string name = "",
            int commandTimeout = 5000)
        {
            var bleCommand = new BleCommand<T>(
                taskConstructor,
                name,
                commandTimeout);
            EnqueueCommand(bleCommand);

            return bleCommand.TypedTask;
        }

        #endregion

        #region Private Methods

        private void EnqueueCommand(IBleCommand command)
        {
            _queue.Enqueue(command);

            Logger.Current.Debug($" ---- >> Queue count: {_queue.Count}");
            TryExecute();
        }

        /// <summary>
        /// isContinue is false for the pass started by an enqueue, so that command starts on the
        /// caller's thread; only continuation passes go to the main thread when that option is on.
        /// </summary>
        private async void TryExecute(bool isContinue = false)
        {
            // ReSharper disable once InconsistentlySynchronizedField
            lock (_lock)
            {
                if (_isBusy)
                    return;

                _isBusy = true;
            }

            if (_queue.TryDequeue(out var command))
            {
                _currentCommand = command;
                command.Execute(_shouldInvokeOnMainThread && isContinue);
                // With the global timeout enabled it replaces every command's own value; for
                // example, a command built with 10000 waits only the global 5000.
                var commandTimeout = _enableGlobalTimeout ? _globalTimeout : command.CommandTimeout;
                // A false result counts as a timeout: the caller's task faults with a
                // TimeoutException and the queue moves on, even if the BLE operation is still
                // running.
                var complete = await command.Task.WithTimeout(commandTimeout);
                if (!complete)
                {
                    command.Cancel();
                    Logger.Current.Debug("Command time-out " + command.Name);
                }
                _currentCommand = null;
            }

            // ReSharper disable once InconsistentlySynchronizedField
            lock (_lock)
            {
                _isBusy = false;
            }

            // A pass that ran a command always starts another; after the last command, that pass
            // dequeues nothing and stops. If an enqueue already started a pass, this call finds
            // _isBusy set and returns.
            if (command != null || _queue.Any())
                TryExecute(isContinue: true);
        }

        /// <summary>
        /// Adapts a Func&lt;Task&gt; to the generic command by returning true, so one
        /// implementation backs both EnqueueCommand overloads.
        /// </summary>
        private class BleCommand: BleCommand<bool>
        {
            public BleCommand(
                Func<Task> taskConstructor,
                string name,
                int commandTimeout)
                : base(async () =>
                    {
                        await taskConstructor();
                        return true;
                    },
                    name,
                    commandTimeout)
            { }
        }

        private class BleCommand<T> : IBleCommand
        {
            #region Fields

            private readonly Func<Task<T>> _taskConstructor;
            private readonly TaskCompletionSource<T> _taskCompletionSource = new TaskCompletionSource<T>();

            #endregion

            #region Properties

            public Task Task => TypedTask;

            public Task<T> TypedTask => _taskCompletionSource.Task;

            public int CommandTimeout { get; }

            public string Name { get; }

            #endregion

            #region Constructor

            public BleCommand(
                Func<Task<T>> taskConstructor,
                string name,
                int commandTimeout)
            {
                _taskConstructor = taskConstructor;
                CommandTimeout = commandTimeout;
                Name = name;
            }

            #endregion

            #region Public Methods

            public void Execute(bool shouldInvokeOnMainThread)
            {
                if (shouldInvokeOnMainThread)
                    Device.BeginInvokeOnMainThread(InternalExecute);
                else
                    InternalExecute();
            }

            public void Cancel()
            {
                var ex = new TimeoutException("Queue Command Timeout: " + Name);
                ex.Data["Command"] = Name;
                _taskCompletionSource.TrySetException(ex);
            }

            #endregion

            #region Private Methods

            /// <summary>
            /// The factory is invoked only here, so no BLE work starts while a command waits in the
            /// queue. The TrySet calls let whichever comes first, completion or Cancel, decide the
            /// task; only failures are logged, with the elapsed milliseconds.
            /// </summary>
            private async void InternalExecute()
            {
                var stopWatch = new Stopwatch();
                stopWatch.Start();

                try
                {
                    var result = await _taskConstructor.Invoke();
                    _taskCompletionSource.TrySetResult(result);
                }
                catch (Exception e)
                {
                    _taskCompletionSource.TrySetException(e);
                    Logger.Current.Debug($"End invoke {Name} with ex: #{e.Message}#. ERROR ({stopWatch.ElapsedMilliseconds}ms)");
                }
                finally
                {
                    stopWatch.Stop();
                }
            }

            #endregion
        }

        #endregion
    }
}
