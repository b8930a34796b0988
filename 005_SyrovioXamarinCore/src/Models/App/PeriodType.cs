/*
 * Three period choices: everything, a single day, or a period.
 */
namespace Syrovio.Xamarin.Core.Models.App
{
    public enum PeriodType
    {
        All,
        Day,
        Period
    }
}
