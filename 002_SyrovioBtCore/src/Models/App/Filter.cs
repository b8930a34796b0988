/*
 * Holds the criteria for narrowing stored setups by project, controller type, controller ids and
 * time period.
 */
using Syrovio.Bt.Core.ControllerCommunication;
using System;
using System.Collections.Generic;

namespace Syrovio.Bt.Core.Models.App
{
    public class Filter
    {
        public IList<int> ProjectIds { get; set; }
        public ControllerTypes? ControllerType { get; set; }
        public IList<Guid> ControllerIds { get; set; }
        public PeriodType PeriodType { get; set; }
        public DateTime? From { get; set; }
        public DateTime? To { get; set; }

        /// <summary>
        /// Only null is checked, so an empty but non-null id list still counts as a set filter.
        /// MinimumDate and MaximumDate play no part in it.
        /// </summary>
        public bool IsSet => ProjectIds != null || ControllerType != null || ControllerIds != null ||
                             From.HasValue || To.HasValue || PeriodType != PeriodType.All;

        public DateTime? MinimumDate { get; set; }

        public DateTime? MaximumDate { get; set; }


        /// <summary>
        /// Returns every criterion that IsSet checks to its unset state. It leaves MinimumDate and
        /// MaximumDate as they are.
        /// </summary>
        public void Reset()
        {
            ProjectIds = null;
            ControllerType = null;
            ControllerIds = null;
            From = null;
            To = null;
            PeriodType = PeriodType.All;
        }
    }
}
