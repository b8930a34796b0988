/*
 * Builds a device report by sending device data through two cloud conversions and parsing the
 * returned XML, then offers it as a flat list for display, as a CSV or as the raw device file.
 * GetReport builds that raw file from whichever NFC tag the programming service holds, while
 * GetReportFromFilePicker starts from a picked stream. Both keep the report XML in a field, and
 * GetReport also keeps the raw file. CreateRaw and GetWithoutDDFilesReportInfo read those fields,
 * so they depend on an earlier report call on the one shared instance. Saving first checks storage
 * permissions and returns null when they are missing.
 */
using CsvHelper;
using CsvHelper.Configuration;
using Microsoft.Maui.ApplicationModel;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Resources;
using Syrovio.T4TFieldBackend;
using Syrovio.TFTBackend;
using Syrovio.TFTBackend.ConfigurationService;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.FileService.Contracts;
using Syrovio.TFTBackend.Nfc1.Tag;
using Syrovio.TFTBackend.Nfc2.Tag;
using Syrovio.TFTBackend.Nfc3.Tag;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;
using Syrovio.TFTBackend.ProgrammingService.Contracts;
using Syrovio.TFTBackend.RestService.Contracts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace Syrovio.T4TField.Maui.Utils
{
    /// <summary>
    /// There is one shared instance (see Instance), so report state left by one call is seen by
    /// later calls from any caller.
    /// </summary>
    internal class ReportFromXmlUtils
    {
        private static ReportFromXmlUtils _instance;
        private readonly IFileService _fileService;
        private readonly IProgrammingService _programmingService;
        private readonly IRestService _restService;
        private readonly IInfoUtils _infoUtils;
        /// <summary>
        /// Raw device file built by GetReport from the tag, which CreateRaw rewinds and writes out.
        /// Only GetReport sets it.
        /// </summary>
        private MemoryStream osrturStream;
        /// <summary>
        /// Report XML text from the last cloud call in GetReport or GetReportFromFilePicker, or
        /// null if that call returned none. GetWithoutDDFilesReportInfo parses it.
        /// </summary>
        private string rptStream;

        /// <summary>
        /// Resolves its four services once, and the instance keeps them for its whole life.
        /// </summary>
        private ReportFromXmlUtils()
        {
            _fileService = IoCProvider.Resolve<IFileService>();
            _programmingService = IoCProvider.Resolve<IProgrammingService>();
            _restService = IoCProvider.Resolve<IRestService>();
            _infoUtils = IoCProvider.Resolve<IInfoUtils>();
            return;
        }

        /// <summary>
        /// Creates the instance on first access and returns the same one afterwards, so every
        /// caller shares osrturStream and rptStream.
        /// </summary>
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
        /// Writes the luminaire block and then one row per report property into memory, and copies
        /// the result to a timestamped file under the reports folder in Downloads. Returns the full
        /// path, or null when storage permission is missing, in which case nothing is written.
        /// </summary>
        public async Task<string> CreateCsv(List<ReportXmlFeature> report, IConfiguration configuration)
        {
            // Fields are split by the current culture's list separator, so a culture using ';'
            // gives rows like 'Name;X' while en-US gives 'Name,X'.
            CsvConfiguration csvConfiguration = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                Delimiter = IoCProvider.Resolve<ILocalizationInfo>().GetCurrentCultureInfo().TextInfo.ListSeparator,
            };
            using (MemoryStream stream = new MemoryStream())
            {
                using (StreamWriter textWriter = new StreamWriter(stream))
                {
                    using (CsvWriter csv = new CsvWriter(textWriter, csvConfiguration, false))
                    {
                        // Force that the generated file with UTF8 encoding has UTF8-BOM
                        byte[] utf8WithBom = new byte[] { 0xEF, 0xBB, 0xBF };
                        // These bytes are written straight to the stream while the CSV text is
                        // still buffered in the writers, so they end up first in the file.
                        stream.Write(utf8WithBom, 0, utf8WithBom.Length);

                        // LUMINAIRE INFO
                        csv.WriteField(AppResources.F_LuminaireInfo + ":");
                        csv.NextRecord();
                        csv.WriteField(AppResources.F_Name);
                        // If configuration is null, the null-conditional writes an empty field
                        // instead of throwing.
                        csv.WriteField(configuration?.LuminaireName);
                        csv.NextRecord();
                        csv.WriteField(AppResources.F_OrderCode);
                        csv.WriteField(configuration?.BasicCode);
                        csv.NextRecord();
                        csv.WriteField(AppResources.F_CustomerProject);
                        // Rows with no source value are still written with an empty second field,
                        // so the label list keeps its fixed shape.
                        csv.WriteField("");
                        csv.NextRecord();
                        csv.WriteField(AppResources.F_Description);
                        csv.WriteField(configuration?.DeviceDescription);
                        csv.NextRecord();
                        csv.WriteField(AppResources.F_ConfigID);
                        csv.WriteField("");
                        csv.NextRecord();
                        csv.WriteField(AppResources.F_ECG1Name);
                        // The first ECG name row reuses the luminaire name.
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
                        // A second NextRecord with no fields leaves an empty line between the
                        // luminaire block and the parameters.
                        csv.NextRecord();

                        //PARAMETERS
                        csv.WriteField(AppResources.F_ParametersValue + ":");
                        csv.NextRecord();
                        // Each property becomes its own row headed by its feature name. For
                        // example, feature Dimming with property Level, Value 80 and Unit % gives
                        // Dimming, Level, '80 %'. A null Unit leaves a trailing space, and a
                        // feature with no properties writes nothing.
                        foreach (ReportXmlFeature feature in report)
                        {
                            foreach (ReportXmlProperty property in feature.ReportProperties)
                            {
                                csv.WriteField(feature.Name);
                                csv.WriteField(property.Name);
                                csv.WriteField(property.Value + " " + property.Unit);
                                csv.NextRecord();
                            }
                        }
                        // Pushes the buffered text into the memory stream, then rewinds it so
                        // CopyStreamToFile starts at the prefix bytes rather than at the end.
                        textWriter.Flush();
                        stream.Flush();
                        stream.Seek(0, SeekOrigin.Begin);

                        PermissionStatus storagePermission = PermissionStatus.Denied;
                        // From API level 33 the Media permission alone decides. On older versions
                        // both storage read and write must be granted, otherwise the status stays
                        // Denied.
                        if (OperatingSystem.IsAndroidVersionAtLeast(33))
                        {
                            storagePermission = await PermissionUtils.Instance.CheckPermissionStatus<Media>();
                        }
                        else
                        {
                            var readStoragePermission = await PermissionUtils.Instance.CheckPermissionStatus<StorageRead>();
                            var writeStoragePermission = await PermissionUtils.Instance.CheckPermissionStatus<StorageWrite>();

                            if (readStoragePermission == PermissionStatus.Granted && writeStoragePermission == PermissionStatus.Granted)
                            {
                                storagePermission = PermissionStatus.Granted;
                            }
                            else
                            {
                                storagePermission = PermissionStatus.Denied;
                            }
                        }

                        string filepath = null;

                        if (storagePermission == PermissionStatus.Granted)
                        {
                            // The name comes from the local time to the second, in the pattern
                            // yyyyMMdd_HHmmss.
                            string filename = DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".csv";

                            // Files go into a Downloads subfolder named by the F_T4TFieldReports
                            // resource, which is created if it is absent.
                            filepath = _fileService.CombinePath(_infoUtils.GetDownloadFolderPath(), AppResources.F_T4TFieldReports);
                            _fileService.EnsureFolderExists(filepath);

                            filepath = _fileService.CombinePath(filepath, filename);

                            // The copy happens inside the using blocks because disposing the
                            // StreamWriter also closes the memory stream.
                            _fileService.CopyStreamToFile(stream, filepath);
                        }
                        return filepath;
                    }
                }
            }
        }

        /// <summary>
        /// Saves the raw device file kept by the last GetReport, using the same folder and naming
        /// as CreateCsv but with the .osrtur extension. It reads osrturStream, so GetReport must
        /// have run first. Returns null without writing when permission is missing.
        /// </summary>
        public async Task<string> CreateRaw()
        {
            PermissionStatus storagePermission = PermissionStatus.Denied;
            if (OperatingSystem.IsAndroidVersionAtLeast(33))
            {
                storagePermission = await PermissionUtils.Instance.CheckPermissionStatus<Media>();
            }
            else
            {
                var readStoragePermission = await PermissionUtils.Instance.CheckPermissionStatus<StorageRead>();
                var writeStoragePermission = await PermissionUtils.Instance.CheckPermissionStatus<StorageWrite>();

                if (readStoragePermission == PermissionStatus.Granted && writeStoragePermission == PermissionStatus.Granted)
                {
                    storagePermission = PermissionStatus.Granted;
                }
                else
                {
                    storagePermission = PermissionStatus.Denied;
                }
            }

            string filepath = null;

            if (storagePermission == PermissionStatus.Granted)
            {
                string filename = DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".osrtur";

                filepath = _fileService.CombinePath(_infoUtils.GetDownloadFolderPath(), AppResources.F_T4TFieldReports);
                _fileService.EnsureFolderExists(filepath);

                filepath = _fileService.CombinePath(filepath, filename);
                // Rewinds so the copy starts at the beginning, whatever position earlier reads of
                // the stream left it at.
                osrturStream.Seek(0, SeekOrigin.Begin);
                _fileService.CopyStreamToFile(osrturStream, filepath);
            }
            return filepath;
        }

        /// <summary>
        /// Turns the nested report into one list for display: a Title row per feature, followed by
        /// a KeyValue row per property. For example, two features with 2 and 3 properties give
        /// 2+2+3 = 7 rows.
        /// </summary>
        public ObservableCollection<FlatReportProperty> GetFlatReport(List<ReportXmlFeature> report)
        {
            // Any failure, including a null report, is rethrown as a new plain Exception.
            try
            {
                var rptsource = new ObservableCollection<FlatReportProperty>();

                foreach (ReportXmlFeature feature in report)
                {
                    rptsource.Add(new FlatReportProperty() { Type = FlatPropertyType.Title, Element1 = feature.Name });
                    foreach (ReportXmlProperty property in feature.ReportProperties)
                    {
                        rptsource.Add(new FlatReportProperty() { Type = FlatPropertyType.KeyValue, Element1 = property.Name, Element2 = property.Value + " " + property.Unit });
                    }
                }

                return rptsource;
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Builds the report from a picked file. A name containing '.osrtur' is first converted by
        /// the cloud service into the osrtup form, and any other file is sent as if already in that
        /// form. The second cloud call returns the report XML, which is stored in rptStream and
        /// parsed into features.
        /// </summary>
        public async Task<List<ReportXmlFeature>> GetReportFromFilePicker(MemoryStream filePickerOsrtur, string fileExtension)
        {
            List<ReportXmlFeature> report = new List<ReportXmlFeature>();
            MemoryStream osrtupStream = new MemoryStream();
            try
            {
                if (fileExtension.Contains(".osrtur"))
                {
                    osrtupStream = _restService.PostAsyncGenerateOsrtupFromOsrtur(filePickerOsrtur, AppResources.F_WaitingCloudResponse, AppResources.F_Error_OsrtupFromOsrtur).Result;
                }
                else
                {
                    osrtupStream = filePickerOsrtur;
                }
                rptStream = _restService.PostAsyncGenerateRptFromOsrtup(osrtupStream, AppResources.F_WaitingCloudResponse, AppResources.F_Error_RptFromOsrtup).Result;

                // A null reply leaves the list empty, so callers get no features rather than an
                // error.
                if (rptStream != null)
                {
                    report = DeserializeRpt(rptStream);
                }
                return report;
            }
            catch (Exception ex)
            {
                // Any failure, such as a null fileExtension or malformed XML, is logged and an
                // empty list is returned, because report is only replaced after parsing succeeds.
                Logger.TaggedException("Error in OsrtupProgrammingViewModel.GetReport: " + ex.Message, "", ex, Array.Empty<string>());
                return report;
            }
        }

        /// <summary>
        /// Builds the report from the device currently held by the programming service.
        /// </summary>
        public async Task<List<ReportXmlFeature>> GetReport()
        {
            List<ReportXmlFeature> report = new List<ReportXmlFeature>();
            Nfc1Tag nfc1Tag = null;
            Nfc2Tag nfc2Tag = null;
            Nfc3Tag nfc3Tag = null;

            // Copies only the tag that matches the reported type, so at most one of the three is
            // non-null. An unmatched type leaves all three null for the loader.
            switch (_programmingService.GetNfcTagType())
            {
                case NfcTagType.NFC1:
                    nfc1Tag = _programmingService.CopyNFC1Device();
                    break;

                case NfcTagType.NFC2:
                    nfc2Tag = _programmingService.CopyDevice();
                    break;

                case NfcTagType.NFC3:
                    nfc3Tag = _programmingService.CopyNFC3Device();
                    break;
            }

            DeviceDescriptionFileLoader deviceDescriptionFileLoader = new DeviceDescriptionFileLoader();
            // The stream is kept in the field so CreateRaw can save this exact file later. This
            // step is outside the try, so its failures reach the caller instead of being logged.
            osrturStream = deviceDescriptionFileLoader.GenerateOsrturFromTag(nfc1Tag, nfc2Tag, nfc3Tag);

            try
            {
                // The raw file is converted in two cloud steps: from raw to osrtup, then from
                // osrtup to report XML.
                MemoryStream osrtupStream = await _restService.PostAsyncGenerateOsrtupFromOsrtur(osrturStream, AppResources.F_WaitingCloudResponse, AppResources.F_Error_OsrtupFromOsrtur);

                rptStream = await _restService.PostAsyncGenerateRptFromOsrtup(osrtupStream, AppResources.F_WaitingCloudResponse, AppResources.F_Error_RptFromOsrtup);

                if (rptStream != null)
                {
                    report = DeserializeRpt(rptStream);
                }
                return report;
            }
            catch (Exception ex)
            {
                // Cloud or parse failures are logged and an empty list is returned.
                Logger.TaggedException("Error in OsrtupProgrammingViewModel.GetReport: " + ex.Message, "", ex, Array.Empty<string>());
                return report;
            }
        }

        /// <summary>
        /// Reads the basic code and device type name from the report XML kept by the last report
        /// call. If none was kept, it returns metadata whose fields are null.
        /// </summary>
        public ReportXmlMetaData GetWithoutDDFilesReportInfo()
        {
            ReportXmlMetaData reportInfo = new ReportXmlMetaData();
            try
            {
                if (rptStream != null)
                {
                    reportInfo = DeserializeMetaData(rptStream);
                }
                return reportInfo;
            }
            catch (Exception ex)
            {
                Logger.TaggedException("Error in OsrtupProgrammingViewModel.GetReport: " + ex.Message, "", ex, Array.Empty<string>());
                return reportInfo;
            }
        }

        /// <summary>
        /// Expects a root whose ECGReport child holds a MetaData element; if either is missing, the
        /// chain throws NullReferenceException. A missing BasicCode or DeviceTypeName only leaves
        /// that field null.
        /// </summary>
        public ReportXmlMetaData DeserializeMetaData(string xmlReportStream)
        {
            ReportXmlMetaData xmlReport = new ReportXmlMetaData();

            using (StringReader stringReader = new StringReader(xmlReportStream))
            {
                var xdoc = XDocument.Load(stringReader).Root.Element("ECGReport").Element("MetaData");
                xmlReport.RptBasicCode = xdoc.Element("BasicCode")?.Value.ToString();
                xmlReport.RptLuminaireName = xdoc.Element("DeviceTypeName")?.Value.ToString();
            }

            return xmlReport;
        }

        /// <summary>
        /// Parses every Section element two levels below the root into a feature, keeping their
        /// document order.
        /// </summary>
        public List<ReportXmlFeature> DeserializeRpt(string xmlRptDeviceDescription)
        {
            List<ReportXmlFeature> xmlReport = new List<ReportXmlFeature>();

            using (var stringReader = new StringReader(xmlRptDeviceDescription))
            {
                // Root.Elements().Elements picks Section grandchildren of the root under any child
                // element. Sections placed directly under the root or deeper are not read.
                foreach (var section in XDocument.Load(stringReader).Root.Elements().Elements("Section"))
                {
                    ReportXmlFeature xmlReportFeatures = new ReportXmlFeature();
                    xmlReportFeatures.Name = section.Attribute("Name")?.Value.ToString();
                    IEnumerable<XElement> values = section.Elements("Value");
                    xmlReportFeatures.ReportProperties = new List<ReportXmlProperty>();
                    // Only a present, non-empty Enabled attribute sets Enabled and adds a leading
                    // Enabled Yes/No property. The match is exact, so 'true' gives Yes, while
                    // 'True' or '1' gives No. Without the attribute, Enabled keeps the
                    // constructor's true and no Enabled row is added.
                    if (section.Attribute("Enabled") != null && section.Attribute("Enabled").Value != "")
                    {
                        xmlReportFeatures.Enabled = section.Attribute("Enabled")?.Value.ToString() == "true" ? true : false;

                        ReportXmlProperty xmlProperty1 = new ReportXmlProperty()
                        {
                            Name = "Enabled",
                            Value = xmlReportFeatures.Enabled ? "Yes" : "No",
                            Unit = ""
                        };
                        xmlReportFeatures.ReportProperties.Add(xmlProperty1);
                    }
                    foreach (var value in values)
                    {
                        ReportXmlProperty xmlProperty = new ReportXmlProperty();
                        // In the Configuration Lock section only the Service Key and Master Key
                        // values are kept. They get no Unit, so the flat list and CSV show the
                        // value followed by a trailing space.
                        if (xmlReportFeatures.Name == "Configuration Lock")
                        {
                            if (value.Attribute("Name")?.Value.ToString() != "Service Key" && value.Attribute("Name")?.Value.ToString() != "Master Key")
                                continue;
                            xmlProperty.Name = value.Attribute("Name")?.Value.ToString();
                            xmlProperty.Value = value.Attribute("Value")?.Value.ToString();
                            xmlReportFeatures.ReportProperties.Add(xmlProperty);
                        }
                        else
                        {
                            // Any missing attribute leaves its field null rather than failing.
                            xmlProperty.Name = value.Attribute("Name")?.Value.ToString();
                            xmlProperty.Value = value.Attribute("Value")?.Value.ToString();
                            xmlProperty.Unit = value.Attribute("Unit")?.Value.ToString();
                            xmlReportFeatures.ReportProperties.Add(xmlProperty);
                        }
                    }

                    // Sections are added even when they have no Value elements, giving a feature
                    // whose property list is empty or holds only the Enabled row.
                    xmlReport.Add(xmlReportFeatures);
                }
            }
            return xmlReport;
        }
    }
}
