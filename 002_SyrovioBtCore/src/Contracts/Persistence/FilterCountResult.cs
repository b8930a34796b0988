/*
 * Carries a count together with a minimum and a maximum date, all as plain settable properties.
 */
using System;


namespace Syrovio.Bt.Core.Contracts.Persistence
{
    public class FilterCountResult
    {
        public DateTime MinDate { get; set; }

        public DateTime MaxDate { get; set; }

        public int Count { get; set; }
    }
}
