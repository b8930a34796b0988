/*
 * Collects small helpers: counting any sequence, giving a view equal width and height, finding
 * constructible types in an assembly without failing on load errors, flattening exception chains,
 * and showing success and error alerts with localised titles.
 */
using Acr.UserDialogs;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// A null sequence counts as 0. An ICollection returns its Count without enumerating.
        /// Anything else is walked to the end once, so a lazy sequence runs its side effects.
        /// </summary>
        public static int Count(this IEnumerable enumerable)
        {
            if (enumerable == null)
            {
                return 0;
            }

            var col = enumerable as ICollection;
            if (col != null)
            {
                return col.Count;
            }

            var e = enumerable.GetEnumerator();
            int count = 0;
            while (e.MoveNext())
            {
                count++;
            }
            return count;
        }

        /// <summary>
        /// Sets both size requests to the same value, which makes the requested size square.
        /// </summary>
        public static void SetBounds(this VisualElement control, double lengthRequest)
        {
            control.WidthRequest = control.HeightRequest = lengthRequest;
        }


        /// <summary>
        /// Keeps only types that are not abstract and that declare at least one public instance
        /// constructor. Abstract classes, interfaces and static classes are therefore left out.
        /// </summary>
        public static IEnumerable<Type> CreatableTypes(this Assembly assembly)
        {
            return from t in assembly.ExceptionSafeGetTypes().Select(t => t.GetTypeInfo())
                   where !t.IsAbstract
                   where t.DeclaredConstructors.Any(c => !c.IsStatic && c.IsPublic)
                   select t.AsType();
        }

        /// <summary>
        /// If any type fails to load, the error is logged and the types that did load are returned.
        /// </summary>
        public static IEnumerable<Type> ExceptionSafeGetTypes(this Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                Logger.Current.Exception("ExceptionSafeGetTypes", e);
                return e.Types.Where(t => t != null);
            }
        }

        /// <summary>
        /// Starts at the outermost exception and appends each message, the innermost last, prefixed
        /// with "\n--&gt; ". For "A" wrapping "B", the result is "\n--&gt; A\n--&gt; B".
        /// </summary>
        public static string GetFullMessage(this Exception ex)
        {
            var sb = new StringBuilder();
            while (ex.InnerException != null)
            {
                sb.Append("\n--> " + ex.Message);
                ex = ex.InnerException;
            }
            sb.Append("\n--> " + ex.Message);
            return sb.ToString();
        }

        /// <summary>
        /// Both dialog helpers use AlertAsync with a localised title and finish when the user
        /// closes the alert.
        /// </summary>
        public static async Task ShowSuccessDialogAsync(this IUserDialogs userDialogs, string message = "")
        {
            await userDialogs.AlertAsync(message, AppResources.Success);
        }

        public static async Task ShowErrorDialogAsync(this IUserDialogs userDialogs, string message)
        {
            await userDialogs.AlertAsync(message, AppResources.Error);
        }

        /// <summary>
        /// An angle in degrees in radians.
        /// </summary>
        public static double ConvertToRadians(this double angleInDegrees)
        {
            return Math.PI * angleInDegrees / 180.0;
        }
    }
}
