/*
 * Holds the settings of a password report: name, description, source, which passwords to include,
 * and which controllers or project it covers. The constructor fills in defaults: a localized name,
 * a single-space description, controllers as the source, user passwords included, admin passwords
 * excluded, and an empty id list.
 */
using System;
using System.Collections.Generic;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Resources;

namespace Syrovio.Bt.Core.ViewModels
{
    public class PasswordReport
    {
        public PasswordReport()
        {
            ListOfControllerIds = new List<Guid>();
            Project = null;
            Name = AppResources.PasswordReport;
            Description = " ";
            ReportSourceType = ReportSourceType.FromControllers;
            IsUserPasswordIncluded = true;
            IsAdminPasswordIncluded = false;
        }

        public string Description { get; set; }
        public string Name { get; set; }
        public ReportSourceType ReportSourceType { get; set; }
        public bool IsUserPasswordIncluded { get; set; }
        public bool IsAdminPasswordIncluded { get; set; }
        public List<Guid> ListOfControllerIds { get; set; }
        public Project Project { get; set; }
        /// <summary>
        /// The constructor does not set this list, so it stays null until assigned.
        /// </summary>
        public List<ControllerInfo> ListOfControllers { get; set; }
    }
}
