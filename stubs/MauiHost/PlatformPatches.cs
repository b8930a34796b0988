// Stand-in for the Android parts of MAUI Essentials that have no setter, a permission's status and a picked file's
// stream, and for the Android part of Xamarin.Essentials (1.8.1 on net10.0 is its reference build, whose platform part
// the phone supplies) that the backend reaches: the network access. On plain net10.0 these platform methods throw
// NotImplementedInReferenceAssemblyException, and neither library offers a setter to plug them in (as MAUI does for
// Launcher or FilePicker), so Host.Init patches them with Lib.Harmony: every permission is granted, as on a phone whose
// user granted the app's requests, a file opens from its path, and the network access is MAUI's Connectivity's.
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using HarmonyLib;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace MauiHost
{
    internal static class PlatformPatches
    {
        public static void Apply()
        {
            var harmony = new Harmony("MauiHost.PlatformPatches");
            harmony.Patch(typeof(Permissions.BasePlatformPermission).GetMethod(nameof(Permissions.BasePermission.CheckStatusAsync)),
                new HarmonyMethod(typeof(PlatformPatches), nameof(Granted)));
            harmony.Patch(typeof(FileBase).GetMethod("PlatformOpenReadAsync", BindingFlags.NonPublic | BindingFlags.Instance),
                new HarmonyMethod(typeof(PlatformPatches), nameof(OpenRead)));
            harmony.Patch(AccessTools.PropertyGetter(typeof(Xamarin.Essentials.Connectivity), "PlatformNetworkAccess"),
                new HarmonyMethod(typeof(PlatformPatches), nameof(NetworkAccess)));
        }

        /// <summary>Permissions.CheckStatusAsync: granted (so no request is made).</summary>
        private static bool Granted(ref Task<PermissionStatus> __result)
        {
            __result = Task.FromResult(PermissionStatus.Granted);
            return false;
        }

        /// <summary>FileResult.OpenReadAsync: the file at its full path.</summary>
        private static bool OpenRead(FileBase __instance, ref Task<Stream> __result)
        {
            __result = Task.FromResult<Stream>(File.OpenRead(__instance.FullPath));
            return false;
        }

        /// <summary>Xamarin.Essentials' Connectivity.NetworkAccess: this machine's network, as MAUI's Connectivity sees it.</summary>
        private static bool NetworkAccess(ref Xamarin.Essentials.NetworkAccess __result)
        {
            __result = (Xamarin.Essentials.NetworkAccess)Microsoft.Maui.Networking.Connectivity.Current.NetworkAccess;
            return false;
        }
    }
}
