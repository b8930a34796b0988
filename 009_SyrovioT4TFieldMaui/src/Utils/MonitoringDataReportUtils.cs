/*
 * Turns raw monitoring memory banks into a readable report and exports it. The shared instance
 * loads the embedded XML definition of pages and entries once. GetReport pairs each version-0 page
 * with the bank of the same id and decodes that page's entries through ExtractEntryValue.
 * ExtractEntryValue first checks the bytes against the not-implemented and not-available patterns
 * in GetBlockValidity, then converts valid ones with GetValueFromData. The resulting feature list
 * feeds either GetFlatReport for display or CreateCsv, which builds a one-row semicolon-separated
 * file and saves it to the downloads folder only when storage or media permission is granted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CsvHelper;
using Microsoft.Maui.ApplicationModel;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TFieldBackend;
using Syrovio.TFTBackend;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.FileService.Contracts;
using Syrovio.TFTBackend.Nfc2.TagStructures;
using Syrovio.TFTBackend.ProgrammingService.Contracts;
using T4Tproduction.XmlData;
using Permissions = Microsoft.Maui.ApplicationModel.Permissions;

namespace Syrovio.T4TField.Maui.Utils;

internal class MonitoringDataReportUtils
{
    /// <summary>
    /// Created on first access to Instance and then reused, so the XML definition is parsed only
    /// once per process.
    /// </summary>
    private static MonitoringDataReportUtils _instance;
    /// <summary>
    /// Page and entry definitions decoded from the embedded XML; GetReport reads them for every
    /// report.
    /// </summary>
    MonitoringDataDB MonitoringDataDB;

    /// <summary>
    /// Passed to each report feature so its Enabled and Available flags mirror this feature's info.
    /// These initialisers resolve from IoCProvider, so the container must be set up before Instance
    /// is first read.
    /// </summary>
    private IMonitoringDataFeature _monitoringDataFeature = IoCProvider.Resolve<IMonitoringDataFeature>();

    private IProgrammingService programmingService;
    private IFileService _fileService = IoCProvider.Resolve<IFileService>();
    private IInfoUtils _infoUtils = IoCProvider.Resolve<IInfoUtils>();

    public static MonitoringDataReportUtils Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MonitoringDataReportUtils();
            }
            return _instance;
        }
    }
    /// <summary>
    /// Reads the embedded resource into a string and replaces the empty placeholder database with
    /// the decoded one. The resource name must match the embedded file exactly, otherwise the
    /// stream is null and the StreamReader constructor throws.
    /// </summary>
    private MonitoringDataReportUtils()
    {
        MonitoringDataDB = new MonitoringDataDB
        {
            Pages = new List<MonitoringDataPage>(),
            Entries = new List<MonitoringDataEntry>()
        };

        var assembly = Assembly.GetAssembly(GetType());

        var stream = assembly.GetManifestResourceStream("Syrovio.T4TField.Maui.Resources.Static.MonitoringData.xml");
        var text = "";
        using (var reader = new StreamReader(stream))
        {
            text = reader.ReadToEnd();
        }

        MonitoringDataDB = MonitoringDataDB.DecodeDatabase(text);
    }


    /// <summary>
    /// Writes a header row and a single value row, walking features and properties in the same
    /// order both times so each value sits under its heading. It then copies the result into a
    /// timestamped file and returns that path, or null when permission is missing.
    /// </summary>
    public async Task<string> CreateCsv(List<MonitoringDataReportFeature> report, IConfiguration configuration)
    {
        var csvConfiguration = new CsvHelper.Configuration.CsvConfiguration(CultureInfo.InvariantCulture)
        {
            Delimiter = ";",
        };

        using (var stream = new MemoryStream())
        {
            using (var writer = new StreamWriter(stream))
            {
                using (var csv = new CsvWriter(writer, csvConfiguration))
                {
                    //Write BOM first to get chinese Characters propperly
                    byte[] bom = new byte[] { 0xEF, 0xBB, 0xBF };
                    // The BOM goes straight into the memory stream while the StreamWriter still
                    // holds its text in its buffer, so these become the first three bytes; the
                    // StreamWriter's default UTF-8 encoding adds no BOM of its own.
                    stream.Write(bom, 0, bom.Length);

                    //Write Header
                    csv.WriteField("Date/Time");
                    foreach (var item in report)
                    {
                        foreach (var prop in item.ReportProperties)
                        {
                            // A property with a unit gets a heading such as "Voltage (V)"; an
                            // empty unit leaves just the name.
                            if (prop.Unit == "")
                            {
                                csv.WriteField(prop.Name);
                            }
                            else
                            {
                                csv.WriteField(prop.Name + " (" + prop.Unit + ")");
                            }

                        }
                    }
                    // The trailing empty field leaves a final delimiter at the end of the row, and
                    // the body row does the same, so both rows have equal field counts.
                    csv.WriteField(string.Empty);
                    csv.NextRecord();

                    //Write Body
                    csv.WriteField(DateTime.Now.ToString("yyyy_MM_dd-HH_mm_ss"));
                    foreach (var item in report)
                    {
                        foreach (var prop in item.ReportProperties)
                        {
                            // The two long status texts are shortened to N/I and N/A; every other
                            // value has its dots replaced by commas, so 3.142 is written as 3,142.
                            if (prop.Value == "Parameter not implemented")
                            {
                                csv.WriteField("N/I");
                            }
                            else if (prop.Value == "Not available")
                            {
                                csv.WriteField("N/A");
                            }
                            else
                            {
                                csv.WriteField(prop.Value.Replace(".", ","));
                            }
                        }
                    }
                    csv.WriteField(string.Empty);
                    csv.NextRecord();



                    // Flushing pushes the buffered CSV text into the memory stream, and the seek
                    // puts the position back at the start before the stream is handed to
                    // CopyStreamToFile.
                    writer.Flush();
                    stream.Flush();
                    stream.Seek(0, SeekOrigin.Begin);

                    PermissionStatus currentPermissionStatus = PermissionStatus.Denied;

                    // From Android API level 33 the media permission is checked; below that,
                    // storage read and write must both be granted. Each check may show a system
                    // prompt.
                    if (OperatingSystem.IsAndroidVersionAtLeast(33))
                    {
                        currentPermissionStatus = await PermissionUtils.Instance.CheckPermissionStatus<Permissions.Media>();
                    }
                    else
                    {

                        PermissionStatus readStoragePermission = await PermissionUtils.Instance.CheckPermissionStatus<Permissions.StorageRead>();
                        PermissionStatus writeStoragePermission = await PermissionUtils.Instance.CheckPermissionStatus<Permissions.StorageWrite>();

                        if (readStoragePermission == PermissionStatus.Granted && writeStoragePermission == PermissionStatus.Granted)
                        {
                            currentPermissionStatus = PermissionStatus.Granted;
                        }
                        else
                        {

                            currentPermissionStatus = PermissionStatus.Denied;
                        }

                    }

                    string filepath = null;
                    if (currentPermissionStatus == PermissionStatus.Granted)
                    {
                        // The name is a 24-hour timestamp down to the second.
                        string fileName = (DateTime.Now.ToString("yyyyMMdd_HHmmss")) + ".csv";
                        // The target is a report subfolder of the downloads folder, created if
                        // needed, with the file name then appended.
                        filepath = _fileService.CombinePath(_infoUtils.GetDownloadFolderPath(), Resources.AppResources.F_T4TFieldReports);
                        _fileService.EnsureFolderExists(filepath);
                        filepath = _fileService.CombinePath(filepath, fileName);
                        _fileService.CopyStreamToFile(stream, filepath);
                    }
                    // Null means permission was not granted and nothing was written.
                    return filepath;

                }
            }
        }
    }

    /// <summary>
    /// Flattens the report for a single list view: one Title row per feature, followed by one
    /// KeyValue row per property in the same order.
    /// </summary>
    public ObservableCollection<FlatReportProperty> GetFlatReport(List<MonitoringDataReportFeature> report)
    {
        var flatReport = new ObservableCollection<FlatReportProperty>();
        foreach (var feature in report)
        {
            flatReport.Add(new FlatReportProperty() { Type = FlatPropertyType.Title, Element1 = feature.Name });
            foreach (var reportProperty in feature.ReportProperties)
            {
                // A value equal to this text is shown without a unit; every other value gets a
                // space and the unit appended.
                if (reportProperty.Value == "Parameter not implemented")
                {
                    flatReport.Add(new FlatReportProperty() { Type = FlatPropertyType.KeyValue, Element1 = reportProperty.Name, Element2 = reportProperty.Value });
                }
                else
                {
                    flatReport.Add(new FlatReportProperty() { Type = FlatPropertyType.KeyValue, Element1 = reportProperty.Name, Element2 = reportProperty.Value + " " + reportProperty.Unit });
                }
            }
        }
        return flatReport;
    }

    /// <summary>
    /// Builds one feature for each match of a version-0 page with a bank whose MpcId equals the
    /// page's BankID, for ids 201 to 207. Other pages and unmatched banks are skipped. Output
    /// follows database page order, then memoryBanks order, so a bank id given twice yields its
    /// page twice.
    /// </summary>
    public List<MonitoringDataReportFeature> GetReport(IConfiguration configuration, List<MemoryBank> memoryBanks)
    {
        var report = new List<MonitoringDataReportFeature>();

        foreach (var page in MonitoringDataDB.Pages)
        {
            foreach (var bank in memoryBanks)
            {
                if (page.Version == 0)
                {
                    if (page.BankID == 201 && bank.MpcId == 201)
                    {
                        var reportFeature = new MonitoringDataReportFeature(_monitoringDataFeature, page.Name);
                        // Three zero bytes are placed ahead of the bank data, so an entry offset
                        // of 3 addresses the bank's first byte, and offset 5 reads bank byte 2.
                        var data = new Byte[bank.Data.Count + 3];
                        Array.Copy(bank.Data.ToArray(), 0, data, 3, bank.Data.Count);

                        // Entries keep their database order, and each is decoded from the padded
                        // copy.
                        foreach (var entry in MonitoringDataDB.Entries)
                        {
                            if (entry.PageID == page.ID)
                            {
                                reportFeature.ReportProperties.Add(new MonitoringDataReportProperty() { Name = entry.Name, Value = ExtractEntryValue(data, entry), Unit = entry.Unit });
                            }
                        }
                        report.Add(reportFeature);
                    }

                    // This chain is separate from the 201 check above; the ids are distinct
                    // constants, so at most one branch runs per page and bank.
                    if (page.BankID == 202 && bank.MpcId == 202)
                    {

                        var reportFeature = new MonitoringDataReportFeature(_monitoringDataFeature, page.Name);
                        var data = new Byte[bank.Data.Count + 3];
                        Array.Copy(bank.Data.ToArray(), 0, data, 3, bank.Data.Count);

                        foreach (var entry in MonitoringDataDB.Entries)
                        {
                            if (entry.PageID == page.ID)
                            {
                                reportFeature.ReportProperties.Add(new MonitoringDataReportProperty() { Name = entry.Name, Value = ExtractEntryValue(data, entry), Unit = entry.Unit });
                            }
                        }
                        report.Add(reportFeature);
                    }
                    else if (page.BankID == 203 && bank.MpcId == 203)
                    {

                        var reportFeature = new MonitoringDataReportFeature(_monitoringDataFeature, page.Name);

                        var data = new Byte[bank.Data.Count + 3];
                        Array.Copy(bank.Data.ToArray(), 0, data, 3, bank.Data.Count);

                        foreach (var entry in MonitoringDataDB.Entries)
                        {
                            if (entry.PageID == page.ID)
                            {
                                reportFeature.ReportProperties.Add(new MonitoringDataReportProperty() { Name = entry.Name, Value = ExtractEntryValue(data, entry), Unit = entry.Unit });
                            }
                        }

                        report.Add(reportFeature);
                    }

                    else if (page.BankID == 204 && bank.MpcId == 204)
                    {
                        var reportFeature = new MonitoringDataReportFeature(_monitoringDataFeature, page.Name);
                        var data = new Byte[bank.Data.Count + 3];
                        Array.Copy(bank.Data.ToArray(), 0, data, 3, bank.Data.Count);

                        foreach (var entry in MonitoringDataDB.Entries)
                        {
                            if (entry.PageID == page.ID)
                            {
                                reportFeature.ReportProperties.Add(new MonitoringDataReportProperty() { Name = entry.Name, Value = ExtractEntryValue(data, entry), Unit = entry.Unit });
                            }
                        }
                        report.Add(reportFeature);
                    }

                    else if (page.BankID == 205 && bank.MpcId == 205)
                    {
                        var reportFeature = new MonitoringDataReportFeature(_monitoringDataFeature, page.Name);
                        var data = new Byte[bank.Data.Count + 3];
                        Array.Copy(bank.Data.ToArray(), 0, data, 3, bank.Data.Count);

                        foreach (var entry in MonitoringDataDB.Entries)
                        {
                            if (entry.PageID == page.ID)
                            {
                                reportFeature.ReportProperties.Add(new MonitoringDataReportProperty() { Name = entry.Name, Value = ExtractEntryValue(data, entry), Unit = entry.Unit });
                            }
                        }
                        report.Add(reportFeature);
                    }

                    else if (page.BankID == 206 && bank.MpcId == 206)
                    {
                        var reportFeature = new MonitoringDataReportFeature(_monitoringDataFeature, page.Name);
                        var data = new Byte[bank.Data.Count + 3];
                        Array.Copy(bank.Data.ToArray(), 0, data, 3, bank.Data.Count);

                        foreach (var entry in MonitoringDataDB.Entries)
                        {
                            if (entry.PageID == page.ID)
                            {
                                reportFeature.ReportProperties.Add(new MonitoringDataReportProperty() { Name = entry.Name, Value = ExtractEntryValue(data, entry), Unit = entry.Unit });
                            }
                        }
                        report.Add(reportFeature);
                    }

                    else if (page.BankID == 207 && bank.MpcId == 207)
                    {
                        var reportFeature = new MonitoringDataReportFeature(_monitoringDataFeature, page.Name);
                        var data = new Byte[bank.Data.Count + 3];
                        Array.Copy(bank.Data.ToArray(), 0, data, 3, bank.Data.Count);

                        foreach (var entry in MonitoringDataDB.Entries)
                        {
                            if (entry.PageID == page.ID)
                            {
                                reportFeature.ReportProperties.Add(new MonitoringDataReportProperty() { Name = entry.Name, Value = ExtractEntryValue(data, entry), Unit = entry.Unit });
                            }
                        }
                        report.Add(reportFeature);
                    }
                }
            }
        }

        return report;
    }

    /// <summary>
    /// Returns a localized status text for not-implemented or not-available bytes, True or False
    /// for flags, and otherwise the scaled, formatted number.
    /// </summary>
    private String ExtractEntryValue(byte[] data, MonitoringDataEntry entryInfo)
    {
        var validity = GetBlockValidity(data, entryInfo);

        switch (validity)
        {
            case MonitoringDataValidityEnum.NotImplemented:
                return Resources.AppResources.F_ParametersNotImplemented;

            case MonitoringDataValidityEnum.NotAvailable:
                return Resources.AppResources.F_NotAvailable;

            case MonitoringDataValidityEnum.Valid:
                if (entryInfo.IsFlag)
                {
                    // Flags are decoded like numbers but without multiplier or offset; a result
                    // above 0.5 after scaling gives True.
                    if (GetValueFromData(data, entryInfo.Offset, entryInfo.Length, entryInfo.Signed, entryInfo.HasScale) > 0.5)
                    {
                        return "True";
                    }
                    else
                    {
                        return "False";
                    }
                }
                else
                {
                    double theValue = GetValueFromData(data, entryInfo.Offset, entryInfo.Length, entryInfo.Signed, entryInfo.HasScale);
                    // The multiplier is applied before the offset: raw 100 with multiplier 0.1 and
                    // offset -40 gives -30.
                    theValue *= entryInfo.DataMultiplier;
                    theValue += entryInfo.DataOffset;
                    String theStr;
                    // Values below 10, negatives included, keep up to three decimals and the rest
                    // keep two: 3.14159 becomes 3.142 and 12.3456 becomes 12.35. No culture is
                    // passed, so the decimal separator comes from the current culture.
                    if (theValue < 10)
                    {
                        theStr = theValue.ToString("0.###");
                    }
                    else
                    {
                        theStr = theValue.ToString("0.##");
                    }
                    if (!string.IsNullOrEmpty(entryInfo.DataConverter))
                    {
                        // Converters work on the final scaled value and replace the formatted
                        // text. SecondsToHM turns 3725 into 1:02, with hours not wrapped at 24.
                        // HoursToKh turns 12345 into 12. An unknown converter name leaves the
                        // number text.
                        if (Utils.StrCmpT(entryInfo.DataConverter, "SecondsToHM"))
                        {
                            var time = TimeSpan.FromSeconds(theValue);
                            theStr = (Convert.ToInt32(Math.Floor(time.TotalHours)) + ":" + (time.Minutes.ToString("D2")));
                        }
                        else if (Utils.StrCmpT(entryInfo.DataConverter, "HoursToKh"))
                        {
                            theStr = (Convert.ToInt32(Math.Floor(theValue / 1000)).ToString());
                        }
                    }
                    return theStr;
                }
            // Any other state yields an empty string.
            default:
                return "";
        }

    }

    /// <summary>
    /// Reads length bytes big-endian from data at start, skipping one byte when hasScale is set.
    /// With a scale, the byte at start is a signed power of ten. Example: scale 0xFE with bytes
    /// 0x01 0x2C gives 300 × 10^-2 = 3.
    /// </summary>
    private double GetValueFromData(byte[] data, Int32 start, Int32 length, bool isSigned, bool hasScale)
    {
        Int32 valueStart = start + (hasScale ? 1 : 0);
        Byte[] lData = new Byte[8];
        // Right-aligning the bytes in an 8-byte buffer and reversing it gives the little-endian
        // order BitConverter expects on a little-endian machine: 0x01 0x2C becomes 2C 01 00 00 00
        // 00 00 00. Length must be 1 to 8, and the entry must lie inside data.
        Array.Copy(data, valueStart, lData, (8 - length), length);
        Array.Reverse(lData);
        Int64 tmpValue = 0;

        if (isSigned)
        {
            // Lengths 2 and 4 read the reversed buffer's low bytes as a 16- or 32-bit integer, so
            // the sign is kept. Length 1 reads the byte directly, so 0xFF gives -1. Any other
            // signed length leaves 0.
            switch (length)
            {
                case 1:
                    tmpValue = (Int64)((SByte)data[valueStart]);
                    break;

                case 2:
                    tmpValue = (Int64)BitConverter.ToInt16(lData, 0);
                    break;

                case 4:
                    tmpValue = (Int64)BitConverter.ToInt32(lData, 0);
                    break;

                default:
                    break;
            }
        }
        else
        {
            // Unsigned values read all eight bytes, and the zero padding keeps the upper bytes
            // clear.
            tmpValue = (Int64)BitConverter.ToUInt64(lData, 0);
        }
        double retVal = (Double)tmpValue;

        if (hasScale)
        {
            SByte scale = (SByte)data[start];
            retVal *= Math.Pow(10, (Double)scale);
        }
        return retVal;
    }

    /// <summary>
    /// Compares the entry's bytes with reserved patterns. All 0xFF, with 0x7F first for signed
    /// entries, means not implemented. The same pattern with the lowest bit of the last byte
    /// cleared means not available. For two bytes that is FF FF and FF FE unsigned, or 7F FF and 7F
    /// FE signed.
    /// </summary>
    private MonitoringDataValidityEnum GetBlockValidity(byte[] data, MonitoringDataEntry entryInfo)
    {

        // data arrive with a scale byte at start or not, depend of the parameter content
        // the start has to be movled 1 on the right in the case a scale is set

        int locStart = (entryInfo.HasScale) ? 1 : 0;

        Byte[] invalid = new Byte[entryInfo.Length];

        for (Int32 inv = 0; inv < entryInfo.Length; inv++)
        {
            invalid[inv] = 0xFF;
        }

        if (entryInfo.Signed)
        {
            invalid[0] = 0x7F;
        }

        bool isSame = false;

        for (Int32 i = 0; i < entryInfo.Length; i++)
        {
            // The flag is set as soon as a byte differs, so it stays false only when every byte
            // matches the pattern.
            if (invalid[i] != data[(i + entryInfo.Offset + locStart)])
            {
                isSame = true;
                break;
            }
        }

        if (!isSame)
        {
            return MonitoringDataValidityEnum.NotImplemented;
        }

        // Clearing bit 0 of the last byte turns the pattern into the not-available marker, and the
        // second pass repeats the comparison against it.
        invalid[entryInfo.Length - 1] = (Byte)(invalid[entryInfo.Length - 1] & 0xFE);
        isSame = false;

        for (Int32 i = 0; i < entryInfo.Length; i++)
        {
            if (invalid[i] != data[(i + entryInfo.Offset + locStart)])
            {
                isSame = true;
                break;
            }
        }

        if (!isSame)
        {
            return MonitoringDataValidityEnum.NotAvailable;
        }

        return MonitoringDataValidityEnum.Valid;
    }

    /// <summary>
    /// Only Valid leads to decoding the bytes; the other two map to localized status texts.
    /// </summary>
    private enum MonitoringDataValidityEnum
    {
        Valid,
        NotImplemented,
        NotAvailable
    }
}
