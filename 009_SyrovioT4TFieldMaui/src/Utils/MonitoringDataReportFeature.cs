/*
 * Holds one titled page of the report: its name, enabled and available flags, and the decoded
 * entries in the order they were added.
 */
using System;
using System.Collections.Generic;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;

namespace Syrovio.T4TField.Maui.Utils;

public class MonitoringDataReportFeature
{
    /// <summary>
    /// Without a source feature, both flags default to true and no name is set.
    /// </summary>
    public MonitoringDataReportFeature()
    {
        Enabled = true;
        Available = true;
        ReportProperties = new List<MonitoringDataReportProperty>();
    }
    /// <summary>
    /// The flags are copied from feature.Info once, at construction.
    /// </summary>
    public MonitoringDataReportFeature(IFeature feature, String name)
    {
        Name = name;
        Enabled = feature.Info.IsEnabled;
        Available = feature.Info.IsAvailable;
        ReportProperties = new List<MonitoringDataReportProperty>();
    }

    public Boolean Available { set; get; }

    public Boolean Enabled { set; get; }

    public String Name { set; get; }

    public IList<MonitoringDataReportProperty> ReportProperties { set; get; }
}
