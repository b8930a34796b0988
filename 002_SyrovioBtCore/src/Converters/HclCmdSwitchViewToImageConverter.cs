/*
 * Picks the icon for the view-switch button from the current details mode: List gives the
 * graph-list icon, and every other mode gives the list icon.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.ViewModels.Hcl;

namespace Syrovio.Bt.Core.Converters
{
    public class HclCmdSwitchViewToImageConverter : BaseValueConverter<HclConfigurationViewModel.ViewDetailsModes, string>
    {
        protected override string Convert(HclConfigurationViewModel.ViewDetailsModes mode, Type targetType, object parameter, CultureInfo culture)
        {
                return (mode == HclConfigurationViewModel.ViewDetailsModes.List) ? "HclSwitchViewGraphList.png" : "HclSwitchViewList.png";
        }
    }
}
