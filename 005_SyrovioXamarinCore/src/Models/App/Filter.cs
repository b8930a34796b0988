/*
 * Holds list criteria by project, controller type, controller ids, period and date range; IsSet
 * tells whether any differs from its cleared state, and Reset restores that state.
 */
namespace Syrovio.Xamarin.Core.Models.App
{
    using System;
    using System.Collections.Generic;

    using ControllerCommunication;

    public class Filter
    {
        public IList<int> ProjectIds { get; set; }
        public ControllerType? ControllerType { get; set; }
        public IList<Guid> ControllerIds { get; set; }
        public PeriodType PeriodType { get; set; }
        public DateTime? From { get; set; }
        public DateTime? To { get; set; }

        public bool IsSet
        {
            get
            {
                // An empty but non-null list still counts as set, and MinimumDate and MaximumDate
                // are not checked. Example: ProjectIds set to an empty list makes IsSet true.
                return this.ProjectIds != null
                       || this.ControllerType != null
                       || this.ControllerIds != null
                       || this.From != null
                       || this.To != null
                       || this.PeriodType != PeriodType.All;
            }
        }

        public DateTime? MinimumDate { get; set; }
        public DateTime? MaximumDate { get; set; }

        /// <summary>
        /// MinimumDate and MaximumDate are left unchanged, so these bounds survive a reset.
        /// </summary>
        public void Reset()
        {
            this.ProjectIds = null;
            this.ControllerType = null;
            this.ControllerIds = null;
            this.From = null;
            this.To = null;
            this.PeriodType = PeriodType.All;
        }
    }
}
