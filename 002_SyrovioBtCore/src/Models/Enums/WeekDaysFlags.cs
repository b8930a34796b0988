using System;

namespace Syrovio.Bt.Core.Models.Enums
{
    /// <summary>
    /// Flags that hold all combinations of selected days in a week when creating timers
    /// </summary>
    [Flags]
    public enum WeekDaysFlags : byte
    {
        None=0x00,
        Monday= 0x01,
        Tuesday = 0x02,
        Wednesday = 0x04,
        Thursday = 0x08,
        Friday = 0x10,
        Saturday = 0x20,
        Sunday = 0x40,
        WorkDays = Monday|Tuesday|Wednesday|Thursday|Friday,
        Holydays = Saturday|Sunday,

        AllDays = Monday | Tuesday | Wednesday | Thursday | Friday |Saturday | Sunday
    }
}
