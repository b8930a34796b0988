/*
 * Reports whether a task finishes within the given number of milliseconds. On timeout it returns
 * false and the task keeps running.
 */
using System.Threading.Tasks;

namespace Syrovio.Xamarin.Core.Common.Extensions
{
    public static class TaskExtensions
    {
        public static async Task<bool> WithTimeout(this Task task, int timeout)
        {
            // A task that faults or is cancelled still counts as finished and gives true, and its
            // exception is not observed here.
            return await Task.WhenAny(task, Task.Delay(timeout)) == task;
        }
    }
}
