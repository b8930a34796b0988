using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Resources;
using System;
using System.Collections.Generic;

namespace Syrovio.Bt.Core.ViewModels
{
    public class CommissioningReport
    {
        public Project Project { get; set; }

        public string Description { get; set; } = " ";
        public string Name { get; set; } = AppResources.ReportCommissionings;

        public CommissioningsReportSourceType CommissioningsReportSourceType { get; set; } = CommissioningsReportSourceType.FromCommissionings;

        public bool IsUserPasswordIncluded { get; set; } = true;

        public bool IsAdminPasswordIncluded { get; set; } = true;

        /// <summary>
        /// indicates if the basic controller info object needs to be shown, default true
        /// </summary>
        public bool IsControllerInfoIncluded { get; internal set; } = true;

        /// <summary>
        /// indicates if all the available parameters of the controller result object needs to be shown,
        /// default true
        /// </summary>
        public bool IsConfigurationParametersIncluded { get; internal set; } = true;

        /// <summary>
        /// indicates if all the availabe parameters of the controller result object needs to be shown,
        /// default true
        /// </summary>
        public bool IsControllerNotificationStatusIncluded { get; internal set; } = true;

        public List<Guid> ListOfControllerIds { get; set; } = new List<Guid>();

        public List<int> ListOfCommissioningIds { get; set; } = new List<int>();

        public List<Models.App.Commissioning> ListOfCommissionings { get; set; } = new List<Models.App.Commissioning>();

        public List<ControllerInfo> ListOfControllers { get; set; }
    }
}
