using System.Xml.Serialization;

namespace T4Tproduction.XmlData;

/// <summary>
/// The layout of a driver's monitoring data: its pages (one per memory bank) and the entries
/// (values) inside them, read from the XML the app ships (Resources/Static/MonitoringData.xml).
/// </summary>
[XmlRoot("MonitoringData")]
public class MonitoringDataDB
{
    [XmlElement("Page")]
    public List<MonitoringDataPage> Pages { get; set; }

    [XmlElement("Entry")]
    public List<MonitoringDataEntry> Entries { get; set; }

    /// <summary>
    /// Reads a layout from its XML text.
    /// </summary>
    public static MonitoringDataDB DecodeDatabase(string text)
    {
        using var reader = new StringReader(text);
        return (MonitoringDataDB)new XmlSerializer(typeof(MonitoringDataDB)).Deserialize(reader);
    }
}

/// <summary>
/// A page of monitoring data: the memory bank it is read from.
/// </summary>
public class MonitoringDataPage
{
    [XmlAttribute]
    public int ID { get; set; }

    [XmlAttribute]
    public int BankID { get; set; }

    [XmlAttribute]
    public int Version { get; set; }

    [XmlAttribute]
    public string Name { get; set; }
}

/// <summary>
/// A value of a page: where its bytes stand and how they turn into the number shown.
/// </summary>
public class MonitoringDataEntry
{
    [XmlAttribute]
    public int PageID { get; set; }

    [XmlAttribute]
    public string Name { get; set; }

    [XmlAttribute]
    public string Unit { get; set; }

    /// <summary>Position of the first byte in the bank (after the 3-byte bank header).</summary>
    [XmlAttribute]
    public int Offset { get; set; }

    [XmlAttribute]
    public int Length { get; set; }

    [XmlAttribute]
    public bool Signed { get; set; }

    /// <summary>Whether a signed power-of-ten scale byte comes before the value.</summary>
    [XmlAttribute]
    public bool HasScale { get; set; }

    [XmlAttribute]
    public bool IsFlag { get; set; }

    [XmlAttribute]
    public double DataMultiplier { get; set; } = 1;

    [XmlAttribute]
    public double DataOffset { get; set; }

    /// <summary>SecondsToHM, HoursToKh, or none.</summary>
    [XmlAttribute]
    public string DataConverter { get; set; }
}
