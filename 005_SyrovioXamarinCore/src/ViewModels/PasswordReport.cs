/*
 * Holds the settings for a password report: which controllers or project it covers, its name and
 * description, and which kinds of password to include.
 */
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.Controllers.Library.Graphql.Types;
using Syrovio.Xamarin.Core.Resources;
using System;
using System.Collections.Generic;

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class PasswordReport
    {
        /// <summary>
        /// Defaults include user passwords but not admin ones and take data from controllers;
        /// ListOfControllerIds starts as an empty list while ListOfControllers stays null until
        /// assigned.
        /// </summary>
        public PasswordReport()
        {
            ListOfControllerIds = new List<Guid>();
            Project = null;
            Description = " ";
            Name = AppResources.PasswordReport;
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

        public Core.Models.App.Project Project { get; set; }

        public List<ControllerInfo> ListOfControllers { get; set; }
    }
}
