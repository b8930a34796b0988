/*
 * Enumerates startup data kinds: None or one of five import kinds.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Acr.UserDialogs;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Droid.Services
{
    public enum StartupDataType
    {
        /// <summary>
        /// Listed first, so it is the enum's default value, zero.
        /// </summary>
        None,
        ImportProfile,
        ImportController,
        ImportFirmware,
        ImportDataBase,
        ImportLuxEyeDataBase
    }
}
