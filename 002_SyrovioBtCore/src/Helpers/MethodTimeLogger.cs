/*
 * Turns a method and its duration into a timing log entry named after the method's declaring type
 * and the method itself.
 */
using System.Reflection;

namespace Syrovio.Bt.Core.Helpers
{
    public static class MethodTimeLogger
    {
        public static void Log(MethodBase methodBase, long milliseconds)
        {
            Logger.LogTime(methodBase.DeclaringType.FullName + "." + methodBase.Name, milliseconds);
        }
    }
}
