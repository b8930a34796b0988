/*
 * An empty bootstrap action that has MvvmCross load the BLE plugin's PluginLoader on Android.
 */
using Android.Content;
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.BLE;

namespace Syrovio.Xamarin.Core.Droid.Bootstrap
{
    public class BlePluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
	{
		
	}
}
