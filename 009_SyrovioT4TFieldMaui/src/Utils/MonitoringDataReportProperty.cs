/*
 * Holds one decoded report entry: its display name, formatted value and unit.
 */
using System;

namespace Syrovio.T4TField.Maui.Utils;

public class MonitoringDataReportProperty
{
    public String Name { set; get; }
    public String Value { set; get; }
    public String Unit { set; get; }
}
