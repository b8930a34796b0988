/*
 * Holds a record count together with the earliest and latest date in it.
 */
using System;

namespace Syrovio.Xamarin.Core.Contracts.Persistence
{
    public class FilterCountResult
    {
        public DateTime MinDate { get; set; }

        public DateTime MaxDate { get; set; }

        public int Count { get; set; }
    }
}
