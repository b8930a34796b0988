/*
 * Holds the settings for a commissioning report: which project, controllers and commissionings it
 * covers, and which sections are included. Every section is included by default.
 */
using System;
using System.Collections.Generic;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.Models.App;
using Syrovio.Xamarin.Core.Resources;

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class CommissioningReport
    {
        /// <summary>
        /// Defaults to a single space rather than an empty string.
        /// </summary>
        public string Description { get; set; } = " ";

        public string Name { get; set; } = AppResources.ReportCommissionings;

        public Project Project { get; set; }
        public CommissioningsReportSourceType CommissioningsReportSourceType { get; set; } = CommissioningsReportSourceType.FromCommissionings;
        public bool IsUserPasswordIncluded { get; set; } = true;
        public bool IsAdminPasswordIncluded { get; set; } = true;
        /// <summary>
        /// These three flags are settable only inside this assembly, while the password flags are
        /// public.
        /// </summary>
        public bool IsControllerInfoIncluded { get; internal set; } = true;
        public bool IsConfigurationParametersIncluded { get; internal set; } = true;
        public bool IsControllerNotificationStatusIncluded { get; internal set; } = true;

        public List<ControllerInfo> ListOfControllers { get; set; }

        /// <summary>
        /// Starts as an empty list, unlike ListOfControllers, which starts as null.
        /// </summary>
        public List<Guid> ListOfControllerIds { get; set; } = new List<Guid>();

        public List<int> ListOfCommissioningIds { get; set; } = new List<int>();
        public List<Commissioning> ListOfCommissionings { get; set; } = new List<Commissioning>();
    }
}
