namespace Syrovio.T4TField.Maui.Utils;

/// <summary>
/// One row of a flat report table: a title (Element1) or a name (Element1) with its value
/// (Element2).
/// </summary>
public class FlatReportProperty
{
    public FlatPropertyType Type { get; set; }

    public string Element1 { get; set; }

    public string Element2 { get; set; }
}
