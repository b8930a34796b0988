namespace Syrovio.Bt.Core.Models.Enums
{
    /// <summary>
    /// All days in a week with their identification number
    /// </summary>
    public enum WeekDays : byte
    {
        Monday = 0x01,
        Tuesday = 0x02,
        Wednesday = 0x03,
        Thursday = 0x04,
        Friday = 0x05,
        Saturday = 0x06,
        Sunday = 0x07,
    }
}
