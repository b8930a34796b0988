/*
 * Runs asynchronous BLE operations one at a time in enqueue order and hands each caller a task for
 * its own result. Each enqueue wraps the operation in a command backed by a TaskCompletionSource,
 * adds it to a concurrent queue and calls TryExecute. In TryExecute a busy flag lets only one call
 * drain the queue. That call starts a command and waits up to its timeout. If the command has not
 * finished, it faults the command's task with a TimeoutException, then calls itself for the next
 * item.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.Common.Extensions;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.Contracts;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ControllerCommunication
{
  public class BleCommandQueue : IBleCommandQueue
  {
    /// <summary>
    /// Adapts a result-less operation to the generic command by returning true once it completes,
    /// so both kinds share one execution and timeout path.
    /// </summary>
    private class BleCommand : BleCommand<bool>
    {
      public BleCommand(Func<Task> taskConstructor, string name, int commandTimeout)
          : base(async () =>
          {
            await taskConstructor();
            return true;
          }, name, commandTimeout)
      { }
    }


    private class BleCommand<T> : IBleCommand
    {
      private readonly Func<Task<T>> _taskConstructor;
      /// <summary>
      /// Callers await this source rather than the operation, so Cancel can fault it on timeout
      /// while the operation still runs. Whichever of result, exception or timeout is set first
      /// wins, since all three use Try methods.
      /// </summary>
      private readonly TaskCompletionSource<T> _taskCompletionSource = new TaskCompletionSource<T>();

      public BleCommand(Func<Task<T>> taskConstructor, string name, int commandTimeout)
      {
        _taskConstructor = taskConstructor;
        CommandTimeout = commandTimeout;
        Name = name;
      }

      public Task Task => TypedTask;
      public Task<T> TypedTask => _taskCompletionSource.Task;
      public int CommandTimeout { get; }
      public string Name { get; }

      public void Execute(bool shouldInvokeOnMainThread)
      {
        if (shouldInvokeOnMainThread)
        {
          Device.BeginInvokeOnMainThread(InternalExecute);
        }
        else
        {
          InternalExecute();
        }
      }

      /// <summary>
      /// As async void this method cannot be awaited; outcomes reach callers only through the
      /// completion source, so an exception from the operation faults the returned task.
      /// </summary>
      private async void InternalExecute()
      {
        var stopWatch = new System.Diagnostics.Stopwatch();
        stopWatch.Start();
        try
        {
          Logger.Current.Debug($"Begin invoke {Name}");
          var result = await _taskConstructor();
          Logger.Current.Debug($"End invoke {Name} SUCCESS ({stopWatch.ElapsedMilliseconds}ms)");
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

      public void Cancel()
      {
        var ex = new TimeoutException($"Queue Command Timeout: {Name}");
        ex.Data["Command"] = Name;
        _taskCompletionSource.TrySetException(ex);
      }
    }

    private readonly ConcurrentQueue<IBleCommand> _queue = new ConcurrentQueue<IBleCommand>();
    private readonly object _lock = new object();

    private volatile bool _isBusy;
    private volatile bool _shouldInvokeOnMainThread;
    private volatile bool _enableGlobalTimeout;
    private int _globalTimeout;
    private volatile IBleCommand _currentCommand;

    public BleCommandQueue(bool enableGlobalTimeout = false, int globalTimeout = 5000, bool shouldInvokeOnMainThread = true)
    {
      _enableGlobalTimeout = enableGlobalTimeout;
      _globalTimeout = globalTimeout;
      _shouldInvokeOnMainThread = shouldInvokeOnMainThread;
    }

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
    /// Covers the running command and a snapshot of the queued ones. Commands enqueued after this
    /// call are not included, and the task faults if any included command fails or times out.
    /// </summary>
    public Task AwaitAll()
    {
      var current = _currentCommand;
      var tasks = _queue.Select(q => q.Task);
      return Task.WhenAll(current == null ? tasks : tasks.Concat(new[] { current.Task }));
    }

    public Task EnqueueCommand(Func<Task> taskConstructor, string name = "", int commandTimeout = 5000)
    {
      var command = new BleCommand(taskConstructor, name, commandTimeout);

      EnqueueCommand(command);

      return command.TypedTask;
    }

    public Task<T> EnqueueCommand<T>(Func<Task<T>> taskConstructor, string name = "", int commandTimeout = 5000)
    {
      var command = new BleCommand<T>(taskConstructor, name, commandTimeout);

      EnqueueCommand(command);

      return command.TypedTask;
    }

    void EnqueueCommand(IBleCommand command)
    {
      _queue.Enqueue(command);
      Logger.Current.Debug($" ---- >> Queue count: {_queue.Count}");

      TryExecute();
    }

    private async void TryExecute(bool isContinue = false)
    {
      lock (_lock)
      {
        if (_isBusy)
          return;

        _isBusy = true;
      }

      IBleCommand command;
      if (_queue.TryDequeue(out command))
      {
        _currentCommand = command;
        // The first command after the queue was idle runs on the calling thread. Only commands
        // reached by the recursive call (isContinue true) can be posted to the main thread.
        command.Execute(_shouldInvokeOnMainThread && isContinue);

        // An enabled global timeout replaces the per-command one rather than capping it: with
        // global 5000, a command enqueued with 2000 still gets 5000 ms.
        var timeout = _enableGlobalTimeout ? _globalTimeout : command.CommandTimeout;

        if (!await command.Task.WithTimeout(timeout))
        {
          // Only the task is faulted. The operation keeps running, its late result is dropped by
          // TrySetResult, and the next command may start meanwhile.
          command.Cancel();
          Logger.Current.Debug($"Command time-out {command.Name}");
        }
        _currentCommand = null;
      }
      // Clearing the flag before checking the queue keeps a command enqueued during this run from
      // being stranded: either its own TryExecute call or the recursive call below takes the flag.
      lock (_lock)
        _isBusy = false;

      // there is unattended queued item, call this func to de-q it
      if (command != null || _queue.Any())
        TryExecute(true);
    }
  }
}
