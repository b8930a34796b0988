using System;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.Helpers
{
    /// <summary>
    /// Records the errors and warnings the app catches, with the class and method where they were caught,
    /// in the app log, marked with the user the app has identified.
    /// </summary>
    public static class Track
    {
        private const string Tag = "TRACK";

        /// <summary>
        /// The user the tracked lines are marked with, once identified.
        /// </summary>
        public static string Identity { get; private set; }

        /// <summary>
        /// Identifies the user from the user details saved in the app; false while they have no name.
        /// </summary>
        public static bool TryToIdentify()
        {
            var user = ServiceUtils.GetService<IUserService>()?.GetUser();
            if (user == null || string.IsNullOrWhiteSpace(user.Name))
            {
                return false;
            }

            Identity = string.IsNullOrWhiteSpace(user.Company) ? user.Name : user.Name + " (" + user.Company + ")";
            return true;
        }

        public static void TrackError(this Exception exception, string className = null, string methodName = null)
        {
            Logger.Current.TaggedException(Tag, Describe("Error", className, methodName), exception);
        }

        public static void TrackWarning(this Exception exception, string className = null, string methodName = null)
        {
            Logger.Current.TaggedWarning(Tag, Describe("Warning", className, methodName) + ": " + exception?.GetFullMessage());
        }

        private static string Describe(string kind, string className, string methodName)
        {
            var where = string.Join(".", new[] { className, methodName }).Trim('.');
            return kind + (where.Length > 0 ? " in " + where : string.Empty) + (Identity != null ? " [" + Identity + "]" : string.Empty);
        }
    }
}
