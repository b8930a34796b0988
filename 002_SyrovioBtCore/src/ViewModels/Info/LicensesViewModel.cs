/*
 * Shows the localized third-party licence text, loaded once when the view model starts from an
 * HTML resource next to AppResources.
 */
using MvvmCross.Logging;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using System;
using Syrovio.Bt.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.Info
{
    [Permission(AppType.Control)]
    public class LicensesViewModel : ConnectionBaseViewModel
    {
        private string _thirdPartyLicences;

        public LicensesViewModel()
        {
            Title = AppResources.Licenses;
        }

        /// <summary>
        /// Any failure while loading the resource is only traced, so ThirdPartyLicences stays null
        /// and the screen still opens.
        /// </summary>
        public override void Start()
        {
            base.Start();
            try
            {
                //localize thirdparty licence content
                string path = typeof(AppResources).Namespace + "." + "LicenseInfo.html";
                string text = ResourceUtils.GetLocalizedResourceContent(LocalizationService, path);
                _thirdPartyLicences = text;
            }
            catch (Exception e)
            {
                MvxLogger.Trace(e.Message);
            }
        }

        public string ThirdPartyLicences => _thirdPartyLicences;
    }
}
