/*
 * Formats one HCL point for a list row: the time as HH:mm, the light level as a percentage and the
 * color temperature in kelvin. It also provides an image and a color derived from those values.
 * Replacing HclPoint raises change notifications for all properties, so every derived value
 * refreshes.
 */
using Syrovio.Bt.Core.Models.HCL;
using Syrovio.Bt.Core.Utils;
using System.Windows.Input;
using Syrovio.Bt.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.Hcl
{
    public class HclPointViewModel : ConnectionBaseViewModel
    {
        HclPoint _hclPoint;
        int _spaceSizeChars = 5;
        int _maxLightLevelLengthChars = 4;

        // Constructor
        public HclPointViewModel(HclPoint hclPoint)
        {
            HclPoint = hclPoint;
        }

        // Properties
        private string TimeSet
        {
            get
            {
                return $"{_hclPoint.TimeInTimeSpan.Hours:00}:{_hclPoint.TimeInTimeSpan.Minutes:00}";
            }
        }
        /// <summary>
        /// Pads with 5 spaces plus 4 minus the length of the light-level text, so the temperature
        /// column lines up. "50%" gets 6 spaces and "100%" gets 5; a longer text gets none, because
        /// the loop does not run for a negative count.
        /// </summary>
        private string Spacing => GetSpace(_spaceSizeChars + (_maxLightLevelLengthChars - LightLevel.Length));
        /// <summary>
        /// For a point at 06:30 with level 50 and 4000 K, this yields "06:30" + 6 spaces + "50%" +
        /// 5 spaces + "4000K".
        /// </summary>
        public string Value => TimeSet + Spacing + LightLevel + GetSpace(_spaceSizeChars) + ColorTemperature;
        public string LightLevel => $"{_hclPoint.LightLevel}%";
        public string LightLevelToImage => new Converters.LightLevelToImageConverter().Convert((int)_hclPoint.LightLevel, typeof(string), null, null) as string;
        public string ColorTemperature => $"{_hclPoint.ColorTemperature}K";
        /// <summary>
        /// Maps the temperature onto the active controller's configured TW range.
        /// </summary>
        public Color ColorTemperatureToColor => ColorUtil.GetColorForTemperature3(_hclPoint.ColorTemperature, ActiveController.Configuration.MaxTwLevel, ActiveController.Configuration.MinTwLevel);

        // Commands
        public ICommand MoreCommand { get; set; }

        // Data
        public HclPoint HclPoint
        {
            get
            {
                return _hclPoint;
            }
            set
            {
                _hclPoint = value;
                RaiseAllPropertiesChanged();
            }
        }

        // Methods
        private string GetSpace(int spaceSize)
        {
            string space = "";

            for (int i = 0; i < spaceSize; i++)
            {
                space += " ";
            }
            return space;
        }
    }
}
