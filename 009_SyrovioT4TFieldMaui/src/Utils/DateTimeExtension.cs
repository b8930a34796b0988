/*
 * Converts a DateTime to numbers: the day of the year times a fixed factor, or hours plus a scaled
 * minute fraction, which ADTimeToDouble then shifts by twelve hours depending on AM or PM.
 */
using System.Globalization;

namespace Syrovio.T4TField.Maui.Utils;

public static class DateTimeExtension
{
    private const double DayMultiplier = 0.0329;

    public static double ADTimeToDouble(this DateTime dateValue)
    {

        double time = 0;

        TimeSpan st = dateValue.TimeOfDay;
        double hours = Convert.ToDouble(st.Hours, CultureInfo.InvariantCulture);

        int minutes = Convert.ToInt32(st.Minutes, CultureInfo.InvariantCulture);
        // The two-digit format keeps 5 minutes as 0.05 rather than 0.5; for 15 minutes, 0.15 times
        // 1.67 is 0.2505, which rounds to 0.25.
        double newValueOfMinutes = Math.Round(double.Parse("0." + minutes.ToString("00"), CultureInfo.InvariantCulture) * 1.67, 2);
        time = hours + newValueOfMinutes;

        // With the invariant culture the designator is AM or PM, so 14:30 gives 14.5 minus 12,
        // which is 2.5, and 09:15 gives 9.25 plus 12, which is 21.25.
        if (dateValue.ToString("tt", CultureInfo.InvariantCulture).Contains("PM"))
        {
            time = time - 12;
        }
        else
        {
            time = time + 12;
        }

        return time;
    }

    public static double DayToDouble(this DateTime dateValue)
    {
        return (double)dateValue.DayOfYear * DayMultiplier;
    }

    public static double TimeToDouble(this DateTime dateValue)
    {
        TimeSpan st = dateValue.TimeOfDay;
        double hours = Convert.ToDouble(st.Hours, CultureInfo.InvariantCulture);

        int minutes = Convert.ToInt32(st.Minutes, CultureInfo.InvariantCulture);
        double newValueOfMinutes = Math.Round(double.Parse("0." + minutes.ToString("00"), CultureInfo.InvariantCulture) * 1.67, 2);
        return hours + newValueOfMinutes;
    }
}
