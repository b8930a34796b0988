/*
 * Lets MvvmCross setup find and load the file plugin on Android.
 */
using MvvmCross.Platform.Plugins;

namespace Syrovio.Xamarin.Core.Droid.Bootstrap
{
    public class FilePluginBootstrap : MvxPluginBootstrapAction<MvvmCross.Plugins.File.PluginLoader>
    {
    }
}
