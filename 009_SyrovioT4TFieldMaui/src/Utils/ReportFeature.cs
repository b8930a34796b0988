using Syrovio.TFTBackend.DataModel.Feature.Contracts;

namespace Syrovio.T4TField.Maui.Utils;

/// <summary>
/// One titled section of the device report: its name, enabled and available flags, and its
/// properties in the order they were added.
/// </summary>
public class ReportFeature
{
    public ReportFeature()
    {
        Enabled = true;
        Available = true;
        ReportProperties = new List<ReportProperty>();
    }

    public ReportFeature(IFeature feature, string name)
    {
        Name = name;
        Enabled = feature.Info.IsEnabled;
        Available = feature.Info.IsAvailable;
        ReportProperties = new List<ReportProperty>();
    }

    public bool Available { set; get; }

    public bool Enabled { set; get; }

    public string Name { set; get; }

    public IList<ReportProperty> ReportProperties { set; get; }
}
