/*
 * Picks the Hcl light preview icon, enabled or disabled, to match the bound flag; reverse binding
 * yields UnsetValue.
 */
using System;
using System.Globalization;

namespace Syrovio.Bt.Core.Converters
{
    public class HclCmdPreviewEnabledToImageConverter : BaseValueConverter<bool, string>
    {
        protected override string Convert(bool enabled, Type targetType, object parameter, CultureInfo culture)
        {
                return enabled ? "HclLightPreviewEnabled.png" : "HclLightPreviewDisabled.png";
        }
    }
}
