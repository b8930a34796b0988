/*
 * Builds "DeclaringType.FullName.MethodName" from the given method and passes it, with the
 * duration, to Logger.LogTime.
 */
using System.Reflection;

namespace Syrovio.Xamarin.Core.Common.Services
{
    public static class MethodTimeLogger
    {
        public static void Log(MethodBase methodBase, long milliseconds)
        {
            Logger.LogTime($"{methodBase.DeclaringType.FullName}.{methodBase.Name}", milliseconds);
        }
    }
}
