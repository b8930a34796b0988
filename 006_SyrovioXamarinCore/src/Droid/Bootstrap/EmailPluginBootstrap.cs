/*
 * Lets MvvmCross setup find and load the email plugin on Android.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.Email;

namespace Syrovio.Xamarin.Core.Droid.Bootstrap
{
    public class EmailPluginBootstrap : MvxPluginBootstrapAction<MvvmCross.Plugins.Email.PluginLoader>
    {
    }
}
