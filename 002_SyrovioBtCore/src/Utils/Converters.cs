/*
 * Maps a light level percentage to one of nine icon file names.
 */
namespace Syrovio.Bt.Core.Utils
{
    public static class Converters
    {
        /// <summary>
        /// The value's text is parsed after any trailing '%' is trimmed, so both 42 and "42%" give
        /// "lightlevel3.png". Levels below 0 land in the first band, and levels above 100 fall
        /// through to "lightlevel0.png". Non-numeric text throws FormatException, and a null value
        /// throws NullReferenceException.
        /// </summary>
        public static string LightLevelToImageConverter(this object value)
        {
            var level = System.Convert.ToInt32(value.ToString().TrimEnd('%'));

            if (level == 0) return "lightlevel0.png";
            if (level == 100) return "lightlevel8.png";
            if (level < 15) return "lightlevel1.png";
            if (level < 30) return "lightlevel2.png";
            if (level < 45) return "lightlevel3.png";
            if (level < 60) return "lightlevel4.png";
            if (level < 75) return "lightlevel5.png";
            if (level < 90) return "lightlevel6.png";
            if (level < 100) return "lightlevel7.png";
            return "lightlevel0.png";
        }
    }
}
