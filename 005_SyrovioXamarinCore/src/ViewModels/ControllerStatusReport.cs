/*
 * Data holder describing a controller status report: its source type, its name and description,
 * which sections to include, and the controller ids, commissioning ids, project and loaded objects
 * it covers. All five include flags default to true.
 */
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.Models.App;
using Syrovio.Xamarin.Core.Resources;
using System;
using System.Collections.Generic;

namespace Syrovio.Xamarin.Core.ViewModels
{
  public class ControllerStatusReport
  {
    public ControllerStatusReportSourceType ControllerStatusReportSourceType { get; set; }

    /// <summary>
    /// Defaults to a single space rather than an empty string.
    /// </summary>
    public string Description { get; set; } = " ";

    public string Name { get; set; } = AppResources.ReportControllerStatus;

    public bool IsUserPasswordIncluded { get; set; } = true;

    public bool IsAdminPasswordIncluded { get; set; } = true;

    public bool IsControllerInfoIncluded { get; internal set; } = true;

    public bool IsConfigurationParametersIncluded { get; internal set; } = true;

    public bool IsControllerNotificationStatusIncluded { get; internal set; } = true;

    public List<Guid> ListOfControllerIds { get; set; } = new List<Guid>();

    public List<int> ListOfCommissioningIds { get; set; } = new List<int>();

    public Project Project { get; set; }

    public List<Commissioning> ListOfCommissionings { get; set; } = new List<Commissioning>();

    /// <summary>
    /// Unlike the other lists, this one has no initializer and stays null until it is assigned.
    /// </summary>
    public List<ControllerInfo> ListOfControllers { get; set; }
  }
}
