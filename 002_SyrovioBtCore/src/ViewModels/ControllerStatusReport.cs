/*
 * Carries the options for one controller status report: where its data comes from, which sections
 * it includes, and which controllers or commissionings it covers. Every include flag starts as
 * true.
 */
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Resources;
using System;
using System.Collections.Generic;

namespace Syrovio.Bt.Core.ViewModels
{
    public class ControllerStatusReport
    {
        public ControllerStatusReportSourceType ControllerStatusReportSourceType { get; set; }

        public String Description { get; set; } = " ";

        public String Name { get; set; } = AppResources.ReportControllerStatus;

        public bool IsUserPasswordIncluded { get; set; } = true;

        public bool IsAdminPasswordIncluded { get; set; } = true;

        /// <summary>
        /// This flag and the two after it have internal setters, so only code in this assembly can
        /// turn these sections off.
        /// </summary>
        public bool IsControllerInfoIncluded { get; internal set; } = true;

        public bool IsConfigurationParametersIncluded { get; internal set; } = true;

        public bool IsControllerNotificationStatusIncluded { get; internal set; } = true;

        public Project Project { get; set; }

        public List<Guid> ListOfControllerIds { get; set; } = new List<Guid>();

        /// <summary>
        /// Unlike the other lists, this one has no initializer and stays null until it is assigned.
        /// </summary>
        public List<ControllerInfo> ListOfControllers{ get; set; }
        public List<int> ListOfCommissioningIds { get; set; } = new List<int>();
        public List<Models.App.Commissioning> ListOfCommissionings { get; set; } = new List<Models.App.Commissioning>();
    }
}
