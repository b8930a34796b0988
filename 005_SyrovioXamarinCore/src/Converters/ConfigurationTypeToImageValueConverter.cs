/*
 * Picks the configuration-file icon for a controller type, with the converter parameter choosing
 * the synched variant. Switch controllers get the esms icon, and the three Dali kinds and any
 * other type get the esmd icon. Only Switch and the Dali kinds switch to a synched icon.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.ControllerCommunication;

namespace Syrovio.Xamarin.Core.Converters
{
    public class ConfigurationTypeToImageValueConverter : BaseValueConverter<ControllerType, string>
    {
        #region Private Properties



        #endregion

        #region Constructor
        #endregion

        #region Private Methods
        #endregion

        #region BaseValueConverter Overrides

        protected override string Convert(ControllerType type, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
            {
                // A missing parameter counts as false. A parameter that is not a boxed bool, such
                // as a plain string, makes the casts below throw, which the base class turns into
                // UnsetValue.
                parameter = false;
            }

            switch (type)
            {
                case ControllerType.Switch:
                    if (!(bool)parameter)
                    {
                        return "esmsconfigurationfileicon.png";
                    }
                    return "esmsconfigurationfileiconsynch.png";

                case ControllerType.Dali:
                case ControllerType.DaliEcoBt:
                case ControllerType.DaliBt:
                    if (!(bool)parameter)
                    {
                        return "esmdconfigurationfileicon.png";
                    }
                    return "esmdconfigurationfileiconsynch.png";

                default:
                    return "esmdconfigurationfileicon.png";
            }
        }
        #endregion
    }
}
