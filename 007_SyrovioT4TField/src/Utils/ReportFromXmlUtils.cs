/*
 * Turns the device's current settings, or a file the user picked, into a settings report. The raw
 * device data goes through two cloud conversions, and the XML that comes back is parsed into
 * features, each holding name/value/unit properties. GetReport reads the tag through the
 * programming service and keeps the raw stream in a field, so CreateRaw has data to write only
 * after GetReport has run. The parsed feature list feeds GetFlatReport for on-screen display and
 * CreateCsv for export. Both exports go to a reports subfolder of the downloads folder and need
 * storage permission.
 */
namespace Syrovio.T4TField.Utils
{
    using CsvHelper;
    using CsvHelper.Configuration;
    using MvvmCross;
    using Syrovio.T4TField.Contracts;
    using Syrovio.T4TField.Resources;
    using Syrovio.TFTBackend;
    using Syrovio.TFTBackend.ConfigurationService;
    using Syrovio.TFTBackend.ConfigurationService.Contracts;
    using Syrovio.TFTBackend.FileService.Contracts;
    using Syrovio.TFTBackend.Nfc1.Tag;
    using Syrovio.TFTBackend.Nfc2.Tag;
    using Syrovio.TFTBackend.Nfc3.Tag;
    using Syrovio.TFTBackend.ProgrammingService.Contracts;
    using Syrovio.TFTBackend.RestService.Contracts;
    using Plugin.Permissions.Abstractions;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using System.Threading.Tasks;

    internal class ReportFromXmlUtils
    {
        /// <summary>
        /// Set on first access to Instance and kept from then on, so osrturStream survives between
        /// a GetReport call and a later CreateRaw call.
        /// </summary>
        private static ReportFromXmlUtils _instance;
        private readonly IFileService _fileService;
        private readonly IProgrammingService _programmingService;
        private readonly IRestService _restService;
        private readonly IInfoUtils _infoUtils;
        /// <summary>
        /// Raw device data built by the latest GetReport call; it is null until then and replaced
        /// on every call.
        /// </summary>
        private MemoryStream osrturStream;

        /// <summary>
        /// Private, so instances come only from Instance; the services are resolved from the
        /// MvvmCross container here, so they must be registered before Instance is first read.
        /// </summary>
        private ReportFromXmlUtils()
        {
            this._fileService = Mvx.IoCProvider.Resolve<IFileService>();
            this._programmingService = Mvx.IoCProvider.Resolve<IProgrammingService>();
            this._restService = Mvx.IoCProvider.Resolve<IRestService>();
            this._infoUtils = Mvx.IoCProvider.Resolve<IInfoUtils>();
        }

        public static ReportFromXmlUtils Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ReportFromXmlUtils();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Builds the whole file in memory, then writes it to disk only if storage permission is
        /// granted, returning the full path written or null without permission. The header block
        /// reads the configuration through null-tolerant access and leaves several rows with empty
        /// values, followed by one row per property: feature name, property name, value with unit.
        /// </summary>
        public async Task<string> CreateCsv(List<ReportXmlFeature> report, IConfiguration configuration)
        {
            using (MemoryStream stream = new MemoryStream())
            using (StreamWriter textWriter = new StreamWriter(stream))
            using (CsvWriter csv = new CsvWriter(textWriter, System.Globalization.CultureInfo.InvariantCulture))
            {
                // add BOM to CSV file (INTLOOT-1475)
                byte[] bom = new byte[] { 0xef, 0xbb, 0xbf };
                // Written straight to the underlying stream before the CSV writer emits anything,
                // so these bytes lead the file and the writer's buffered text lands after them.
                stream.Write(bom, 0, bom.Length);
                // create csv file with headers and info and values
                csv.Configuration.Delimiter = Mvx.IoCProvider.Resolve<ILocalizationInfo>().GetCurrentCultureInfo().TextInfo.ListSeparator;
                csv.WriteField(AppResources.F_LuminaireInfo + ":");
                csv.NextRecord();
                csv.WriteField(AppResources.F_Name);
                csv.WriteField(configuration?.LuminaireName);
                csv.NextRecord();
                csv.WriteField(AppResources.F_OrderCode);
                csv.WriteField(configuration?.BasicCode);
                csv.NextRecord();
                csv.WriteField(AppResources.F_CustomerProject);
                csv.WriteField("");
                csv.NextRecord();
                csv.WriteField(AppResources.F_Description);
                csv.WriteField(configuration?.DeviceDescription);
                csv.NextRecord();
                csv.WriteField(AppResources.F_ConfigID);
                csv.WriteField("");
                csv.NextRecord();
                csv.WriteField(AppResources.F_ECG1Name);
                csv.WriteField(configuration?.LuminaireName);
                csv.NextRecord();
                csv.WriteField(AppResources.F_ECG1Multiplicity);
                csv.WriteField("");
                csv.NextRecord();
                csv.WriteField(AppResources.F_ECG2Name);
                csv.WriteField("");
                csv.NextRecord();
                csv.WriteField(AppResources.F_ECG2Multiplicity);
                csv.WriteField("");
                csv.NextRecord();
                csv.WriteField(AppResources.F_ImageFileName);
                csv.WriteField(configuration?.ImageFileName);
                csv.NextRecord();
                // A second NextRecord leaves a blank line between the info block and the parameter
                // list.
                csv.NextRecord();
                csv.WriteField(AppResources.F_ParametersValue + ":");
                csv.NextRecord();

                foreach (ReportXmlFeature feature in report)
                {
                    foreach (ReportXmlProperty property in feature.ReportProperties)
                    {
                        csv.WriteField(feature.Name);
                        csv.WriteField(property.Name);
                        // Value and unit are joined by a space: Value '100' and Unit 'mA' give
                        // '100 mA'; a null unit leaves a trailing space, as with Configuration
                        // Lock keys, whose Unit is never set.
                        csv.WriteField(property.Value + " " + property.Unit);
                        csv.NextRecord();
                    }
                }

                // Flushing pushes the buffered text into the memory stream and the seek moves back
                // to the start; without both, the copy below would write an empty or truncated
                // file.
                textWriter.Flush();
                stream.Flush();
                stream.Seek(0, SeekOrigin.Begin);

                bool isPermissionGranted = await PermissionUtils.Instance.CheckPermissionStatus(Permission.Storage);

                string path = null;

                if (isPermissionGranted)
                {
                    // The timestamp has one-second resolution, so two exports within the same
                    // second get the same file name.
                    string nameCsv = DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".csv";
                    path = _fileService.CombinePath(_infoUtils.GetDownloadFolderPath(), AppResources.F_T4TFieldReports);
                    _fileService.EnsureFolderExists(path);
                    path = _fileService.CombinePath(path, nameCsv);

                    _fileService.CopyStreamToFile(stream, path);
                }

                return path;
            }
        }

        /// <summary>
        /// Writes the raw data kept by the last GetReport call, using the same folder, naming and
        /// permission rule as CreateCsv; GetReport must have run first.
        /// </summary>
        public async Task<string> CreateRaw()
        {
            bool isPermissionGranted = await PermissionUtils.Instance.CheckPermissionStatus(Permission.Storage);

            string path = null;

            if (isPermissionGranted)
            {
                string nameCsv = DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".osrtur";
                path = _fileService.CombinePath(_infoUtils.GetDownloadFolderPath(), AppResources.F_T4TFieldReports);
                _fileService.EnsureFolderExists(path);
                path = _fileService.CombinePath(path, nameCsv);

                // Rewinds so the whole stream is copied, wherever earlier reads left its position.
                osrturStream.Seek(0, SeekOrigin.Begin);
                _fileService.CopyStreamToFile(osrturStream, path);
            }

            return path;
        }

        /// <summary>
        /// Flattens features into one list for a list view: a Title row per feature, then a
        /// KeyValue row per property, in report order; a feature with two properties yields three
        /// rows.
        /// </summary>
        public ObservableCollection<FlatReportProperty> GetFlatReport(List<ReportXmlFeature> report)
        {
            try
            {
                ObservableCollection<FlatReportProperty> reportProperty = new ObservableCollection<FlatReportProperty>();

                foreach (ReportXmlFeature feature in report)
                {
                    reportProperty.Add(new FlatReportProperty { Type = FlatPropertyType.Title, Element1 = feature.Name });
                    foreach (ReportXmlProperty property in feature.ReportProperties)
                    {
                        reportProperty.Add(new FlatReportProperty { Type = FlatPropertyType.KeyValue, Element1 = property.Name, Element2 = property.Value + " " + property.Unit });
                    }
                }

                return reportProperty;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs the same cloud chain as GetReport but starts from a picked file instead of the
        /// device; errors are logged and an empty list is returned.
        /// </summary>
        public async Task<List<ReportXmlFeature>> GetReportFromFilePicker(MemoryStream filePickerOsrtur, string fileExtension)
        {
            List<ReportXmlFeature> report = new List<ReportXmlFeature>();
            MemoryStream osrtupStream = new MemoryStream();

            try
            {
                // A name containing '.osrtur' goes through the first conversion; anything else is
                // treated as already converted and sent straight to report generation. Contains is
                // used, so the marker matches anywhere in the string.
                if (fileExtension.Contains(".osrtur"))
                {
                    osrtupStream = _restService.PostAsyncGenerateOsrtupFromOsrtur(filePickerOsrtur, AppResources.F_WaitingCloudResponse, AppResources.F_Error_OsrtupFromOsrtur).Result;
                }
                else
                {
                    osrtupStream = filePickerOsrtur;
                }

                // A null reply leaves the report empty rather than causing a failure.
                string rptStream = _restService.PostAsyncGenerateRptFromOsrtup(osrtupStream, AppResources.F_WaitingCloudResponse, AppResources.F_Error_RptFromOsrtup).Result;

                if (rptStream != null)
                {
                    report = DeserializeRpt(rptStream);
                }

                return report;
            }
            catch (Exception e)
            {
                Logger.TaggedException("Error in OsrtupProgrammingViewModel.GetReport: " + e.Message, "", e);
                return report;
            }
        }

        /// <summary>
        /// Get Report Properties
        /// </summary>
        /// <returns>List<ReportXmlFeature></returns>
        public List<ReportXmlFeature> GetReport()
        {
            List<ReportXmlFeature> report = new List<ReportXmlFeature>();

            Nfc1Tag tag1 = null;
            Nfc2Tag tag2 = null;
            Nfc3Tag tag3 = null;

            // Only the tag that matches the current type is copied; the other two stay null, and
            // an unmatched type leaves all three null for the loader.
            switch (_programmingService.GetNfcTagType())
            {
                case Syrovio.TFTBackend.NfcService.NfcDataTypes.NfcTagType.NFC1:
                    tag1 = _programmingService.CopyNFC1Device();
                    break;
                case Syrovio.TFTBackend.NfcService.NfcDataTypes.NfcTagType.NFC2:
                    tag2 = _programmingService.CopyDevice();
                    break;
                case Syrovio.TFTBackend.NfcService.NfcDataTypes.NfcTagType.NFC3:
                    tag3 = _programmingService.CopyNFC3Device();
                    break;
            }

            DeviceDescriptionFileLoader fileLoader = new DeviceDescriptionFileLoader();
            // Stored in the field before the cloud calls, so CreateRaw can still save the raw data
            // when the conversion below fails.
            osrturStream = fileLoader.GenerateOsrturFromTag(tag1, tag2, tag3);

            try
            {
                // Two cloud steps run in sequence: raw data to the intermediate stream, then that
                // stream to the report XML string; any exception is logged and an empty list is
                // returned.
                MemoryStream osrtupStream = _restService.PostAsyncGenerateOsrtupFromOsrtur(osrturStream, AppResources.F_WaitingCloudResponse, AppResources.F_Error_OsrtupFromOsrtur).Result;

                string rptStream = _restService.PostAsyncGenerateRptFromOsrtup(osrtupStream, AppResources.F_WaitingCloudResponse, AppResources.F_Error_RptFromOsrtup).Result;

#pragma warning disable S2583 // Conditionally executed code should be reachable
                if (rptStream != null)
#pragma warning restore S2583 // Conditionally executed code should be reachable
                {
                    report = DeserializeRpt(rptStream);
                }

                return report;
            }
            catch (Exception e)
            {
                Logger.TaggedException("Error in OsrtupProgrammingViewModel.GetReport: " + e.Message, "", e);
                return report;
            }
        }

        /// <summary>
        /// Reads Section elements two levels below the root; each one becomes a feature named by
        /// its Name attribute, with its Value children as properties. The input must be well-formed
        /// XML with a root element, or loading throws to the caller.
        /// </summary>
        public List<ReportXmlFeature> DeserializeRpt(string xmlRptDeviceDescription)
        {
            List<ReportXmlFeature> report = new List<ReportXmlFeature>();

            using (StringReader stringReader = new StringReader(xmlRptDeviceDescription))
            using (XmlReader xmlReader = XmlReader.Create(stringReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {
                XDocument document = XDocument.Load(xmlReader);
                IEnumerable<XElement> features = document.Root.Elements().Elements("Section");
                foreach (var feature in features)
                {
                    ReportXmlFeature reportFeature = new ReportXmlFeature();

                    reportFeature.Name = feature.Attribute("Name")?.Value;

                    IEnumerable<XElement> properties = feature.Elements("Value");

                    reportFeature.ReportProperties = new List<ReportXmlProperty>();
                    // Only a non-empty Enabled attribute sets the flag and adds an Enabled row at
                    // the front; exactly 'true' gives Yes, and any other text gives No. Without
                    // the attribute, the feature keeps the constructor default of enabled and gets
                    // no such row.
                    if (feature.Attribute("Enabled") != null && feature.Attribute("Enabled").Value != "")
                    {
                        reportFeature.Enabled = feature.Attribute("Enabled").Value == "true" ? true : false;

                        ReportXmlProperty enabledProperty = new ReportXmlProperty()
                        {
                            Name = "Enabled",
                            Value = reportFeature.Enabled ? "Yes" : "No",
                            Unit = ""
                        };

                        reportFeature.ReportProperties.Add(enabledProperty);
                    }

                    foreach (var property in properties)
                    {
                        ReportXmlProperty reportProperty = new ReportXmlProperty();

                        // For Configuration Lock, only the Service Key and Master Key entries are
                        // kept, with no unit; all other entries in that section are dropped.
                        if (reportFeature.Name == "Configuration Lock")
                        {
                            if (property.Attribute("Name")?.Value != "Service Key" && property.Attribute("Name")?.Value != "Master Key")
                            {
                                continue;
                            }

                            reportProperty.Name = property.Attribute("Name")?.Value;
                            reportProperty.Value = property.Attribute("Value")?.Value;
                            reportFeature.ReportProperties.Add(reportProperty);
                        }
                        else
                        {
                            // A missing attribute leaves the matching field null instead of
                            // failing.
                            reportProperty.Name = property.Attribute("Name")?.Value;
                            reportProperty.Value = property.Attribute("Value")?.Value;
                            reportProperty.Unit = property.Attribute("Unit")?.Value;
                            reportFeature.ReportProperties.Add(reportProperty);
                        }
                    }

                    // A feature with no properties still gets a title row in GetFlatReport but no
                    // row in the CSV, which writes only one row per property.
                    report.Add(reportFeature);
                }
            }

            return report;
        }
    }

    /// <summary>
    /// The default constructor starts enabled with an empty list, so parsed features without an
    /// Enabled attribute count as enabled and loops over ReportProperties never meet null.
    /// </summary>
    public class ReportXmlFeature
    {
        public ReportXmlFeature()
        {
            this.Enabled = true;
            this.ReportProperties = new List<ReportXmlProperty>();
        }
        public ReportXmlFeature(bool isEnabled, string name)
        {
            this.Name = name;
            this.Enabled = isEnabled;
            this.ReportProperties = new List<ReportXmlProperty>();
        }
        public bool Enabled { get; set; }
        public string Name { get; set; }
        public IList<ReportXmlProperty> ReportProperties { get; set; }
    }

    /// <summary>
    /// One name/value/unit row of a feature; any field may be null when the source attribute was
    /// missing.
    /// </summary>
    public class ReportXmlProperty
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Unit { get; set; }
    }
}
