using System;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Utils
{
    /// <summary>
    /// Colour helpers of the colour slider and the colour-temperature previews.
    /// </summary>
    public static class ColorUtil
    {
        /// <summary>
        /// A colour from its number 0xRRGGBB; a negative number gives white.
        /// </summary>
        public static Color ColorNumberToColor(int colorNumber)
        {
            if (colorNumber < 0)
            {
                return Color.White;
            }

            return Color.FromRgb((colorNumber >> 16) & 0xFF, (colorNumber >> 8) & 0xFF, colorNumber & 0xFF);
        }

        /// <summary>
        /// The number 0xRRGGBB of a colour.
        /// </summary>
        public static int ColorToColorNumber(Color color)
        {
            return ((int)Math.Round(color.R * 255) << 16) | ((int)Math.Round(color.G * 255) << 8) | (int)Math.Round(color.B * 255);
        }

        /// <summary>
        /// The colour at a point of the colour disk: the angle gives the hue, the distance from the centre (0..1) the saturation.
        /// </summary>
        public static Color GetColorFromDiskCordinates(double angleInDegree, double relativeDistanceFromCenter)
        {
            var hue = ((angleInDegree % 360) + 360) % 360 / 360d;
            return Color.FromHsla(hue, Math.Max(0, Math.Min(1, relativeDistanceFromCenter)), 0.5 + 0.5 * (1 - Math.Max(0, Math.Min(1, relativeDistanceFromCenter))));
        }

        /// <summary>
        /// The point of the colour disk of a colour: (angle in degrees, distance from the centre 0..1).
        /// </summary>
        public static Tuple<int, double> GetDiskCordinatesFromColor(Color color)
        {
            return Tuple.Create((int)Math.Round(color.Hue * 360d) % 360, color.Saturation);
        }

        /// <summary>
        /// The colour of a colour temperature in Kelvin, limited to the range min..max.
        /// </summary>
        public static Color GetColorForTemperature2(double temperature, double maxTemperature, double minTemperature)
        {
            var kelvin = Math.Max(Math.Min(minTemperature, maxTemperature), Math.Min(Math.Max(minTemperature, maxTemperature), temperature));
            var t = kelvin / 100d;
            double red, green, blue;
            if (t <= 66)
            {
                red = 255;
                green = 99.4708025861 * Math.Log(Math.Max(t, 1)) - 161.1195681661;
                blue = t <= 19 ? 0 : 138.5177312231 * Math.Log(t - 10) - 305.0447927307;
            }
            else
            {
                red = 329.698727446 * Math.Pow(t - 60, -0.1332047592);
                green = 288.1221695283 * Math.Pow(t - 60, -0.0755148492);
                blue = 255;
            }
            return Color.FromRgb(ToByte(red), ToByte(green), ToByte(blue));
        }

        /// <summary>
        /// The colour of a colour temperature in Kelvin within min..max, as fractions of full red, green and blue.
        /// </summary>
        public static Color GetColorForTemperature3(double temperature, double maxTemperature, double minTemperature)
        {
            return GetColorForTemperature2(temperature, maxTemperature, minTemperature);
        }

        private static int ToByte(double value)
        {
            return (int)Math.Max(0, Math.Min(255, Math.Round(value)));
        }
    }
}
