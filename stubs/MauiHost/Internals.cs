// Stand-in for the Android platform's calls into MAUI's internal hooks. On plain net10.0 MAUI offers no public way to
// plug in the Essentials implementations, to subscribe a window's alerts or to raise a tap gesture: each platform does
// it through internal members (Preferences.SetDefault, AppInfo.SetCurrent, MainThread.SetCustomImplementation,
// Window.AlertManager.Subscribe, TapGestureRecognizer.SendTapped), which this host calls by name, for 10.0.100.
using System;
using System.Reflection;

namespace MauiHost
{
    internal static class Internals
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>Calls the static internal method <paramref name="name"/> of <paramref name="type"/>.</summary>
        public static void CallStatic(Type type, string name, params object[] args) => Invoke(type, null, name, args);

        /// <summary>Calls the internal method <paramref name="name"/> of <paramref name="target"/>.</summary>
        public static void Call(object target, string name, params object[] args) => Invoke(target.GetType(), target, name, args);

        /// <summary>The internal property <paramref name="name"/> of <paramref name="target"/>, or null.</summary>
        public static object Get(object target, string name) =>
            target.GetType().GetProperty(name, Any | BindingFlags.Instance)?.GetValue(target);

        private static void Invoke(Type type, object target, string name, object[] args)
        {
            var method = type.GetMethod(name, Any | (target == null ? BindingFlags.Static : BindingFlags.Instance));
            if (method == null)
                throw new MissingMethodException(type.FullName, name);
            method.Invoke(target, args);
        }
    }
}
