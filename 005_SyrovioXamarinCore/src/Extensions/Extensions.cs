/*
 * Static extension helpers for counting untyped sequences, awaiting tasks under a time limit,
 * sizing Xamarin.Forms elements, reflecting over assembly types, flattening exception messages and
 * showing image dialogs. WithTimeoutAndException is built on WithTimeout, and CreatableTypes on
 * ExceptionSafeGetTypes. The two dialog methods share bitmaps held in static lazy fields.
 */
namespace Syrovio.Xamarin.Core.Extensions
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Threading.Tasks;

    using Acr.UserDialogs;

    using Common.Services;

    using Splat;

    using global::Xamarin.Forms;

    public static class Extensions
    {
        /// <summary>
        /// Null counts as zero and an ICollection answers from its Count without iterating; any
        /// other sequence is walked to the end once, so an endless one never returns.
        /// </summary>
        public static int Count(this IEnumerable enumerable)
        {
            if (enumerable == null)
            {
                return 0;
            }

            var collection = enumerable as ICollection;
            if (collection != null)
            {
                return collection.Count;
            }

            var enumerator = enumerable.GetEnumerator();
            int count = 0;
            while (enumerator.MoveNext())
            {
                count++;
            }

            return count;
        }

        /// <summary>
        /// Use in this way
        /// var result = await DoSomething().WithTimeout(1000); //timeout after 1000 ms
        /// </summary>
        public static async Task<bool> WithTimeout(this Task workTask, int timeout)
        {
            // WhenAny yields whichever task finished first, so the result is true only if the work
            // won; on false the work is not cancelled and keeps running, and a faulted work task
            // still gives true here without rethrowing.
            return await Task.WhenAny(workTask, Task.Delay(timeout)) == workTask;
        }

        /// <summary>
        /// Use in this way
        /// var result = await DoSomething().WithTimeoutAndException(1000); //timeout after 1000 ms
        /// They will perform the requested task and throw an exception if a Timeout occurs,
        /// or the task's own exception if it fails.
        /// </summary>
        public static async Task<bool> WithTimeoutAndException(this Task workTask, int timeout = 1000)
        {
            if (!await workTask.WithTimeout(timeout))
            {
                throw new TimeoutException("Task timed out");
            }
            // Awaiting the already finished task rethrows its own exception if it faulted or was
            // cancelled; without this, failures would return true.
            await workTask;
            return true;
        }

        public static void SetBounds(this VisualElement control, double lengthRequest)
        {
            // Width and height get the same value, making the element square.
            control.WidthRequest = control.HeightRequest = lengthRequest;
        }

        public static IEnumerable<Type> CreatableTypes(this Assembly assembly)
        {
            // Keeps non-abstract types, which also drops interfaces and static classes, that
            // declare at least one public instance constructor; it need not be parameterless.
            return assembly
                .ExceptionSafeGetTypes()
                .Select(t => t.GetTypeInfo())
                .Where(t => !t.IsAbstract)
                .Where(t => t.DeclaredConstructors.Any(c => !c.IsStatic && c.IsPublic))
                .Select(t => t.AsType());
        }

        public static IEnumerable<Type> ExceptionSafeGetTypes(this Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                Logger.Current.Exception(nameof(ExceptionSafeGetTypes), ex);
                // When some types fail to load, the exception is logged and the loaded types are
                // returned, with the null entries for failed ones filtered out.
                return ex.Types.Where(t => t != null);
            }
        }

        public static string GetFullMessage(this Exception ex)
        {
            var stringBuilder = new StringBuilder();
            // Appends one prefixed line per exception, outermost first, ending with the innermost.
            // Example: A wrapping B gives "\n--> A\n--> B".
            for (; ex.InnerException != null; ex = ex.InnerException)
            {
                stringBuilder.Append($"\n--> {ex.Message}");
            }
            stringBuilder.Append($"\n--> {ex.Message}");

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Each bitmap loads at most once, on the first dialog of its kind; later calls await the
        /// same stored task.
        /// </summary>
        static readonly Lazy<Task<IBitmap>> SuccessBitmapTask = new Lazy<Task<IBitmap>>(
            async () => await BitmapLoader.Current.LoadFromResource("success.png", null, null));

        static readonly Lazy<Task<IBitmap>> ErrorBitmapTask = new Lazy<Task<IBitmap>>(
            async () => await BitmapLoader.Current.LoadFromResource("error.png", null, null));

        public static async Task ShowSuccessDialogAsync(this IUserDialogs userDialogs, string message, int timeoutMillis = 2000)
        {
            var bitmap = await SuccessBitmapTask.Value;
            userDialogs.ShowImage(bitmap, message, timeoutMillis);
        }

        public static async Task ShowErrorDialogAsync(this IUserDialogs userDialogs, string message, int timeoutMillis = 2000)
        {
            var bitmap = await ErrorBitmapTask.Value;
            userDialogs.ShowImage(bitmap, message, timeoutMillis);
        }
    }
}
