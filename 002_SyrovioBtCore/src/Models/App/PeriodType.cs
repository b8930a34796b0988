namespace Syrovio.Bt.Core.Models.App
{
    /// <summary>
    /// Type of period (All the time, Single day, Period between 2 days)
    /// </summary>
    public enum PeriodType
    {
        //Settings applied during all the time
        All = 0,

        //Settings applied in a day
        Day,

        //Settings applied between 2 days
        Period,
    }
}
