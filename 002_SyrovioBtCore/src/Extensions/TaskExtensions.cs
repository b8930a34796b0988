/*
 * Adds timeouts to tasks by racing them against a delay.
 */
using System;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Extensions
{
    public static class TaskExtensions
    {
        public static async Task<bool> WithTimeout(this Task workTask, int timeout)
        {
            // WhenAny finishes as soon as either task does, and it does not throw. A faulted or
            // cancelled workTask finishing first still counts as success. On a timeout, workTask
            // is not cancelled and keeps running.
            var task = await Task.WhenAny(workTask, Task.Delay(timeout));

            return task == workTask;
        }

        /// <summary>
        /// Never returns false: it either returns true or throws TimeoutException, or the task's own
        /// exception when it fails in time. The timeout is in milliseconds and defaults to 1000.
        /// </summary>
        public static async Task<bool> WithTimeoutAndException(this Task workTask, int timeout = 1000)
        {
            var success = await workTask.WithTimeout(timeout);
            if (!success)
                throw new TimeoutException("Task timed out");
            await workTask;

            return true;
        }
    }
}
