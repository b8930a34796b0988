using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Plugin.Settings;
using Syrovio.T4TField.Maui.Utils;
using Syrovio.TFTBackend.Nfc2.TagStructures;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;
using Syrovio.TFTBackend.RestService;
using Xunit;

namespace Syrovio.T4TField.Start.Tests
{
    /// <summary>
    /// The jobs that reach the phone's storage, file picker and Bluetooth through the host (permissions granted).
    /// </summary>
    [Collection(ProgramCollection.Name)]
    public class ReportTests
    {
        private readonly RunningProgram _program;

        public ReportTests(RunningProgram program) => _program = program;

        private string Reports => Path.Combine(_program.Folder, "Download", "T4T Field Reports");

        /// <summary>
        /// Reports → Read Driver: the driver's report is shown; its export writes the raw report under the app's download
        /// folder and shares it; that file, chosen with Choose Report, shows the report again.
        /// </summary>
        [Fact]
        public void DriverReportIsExportedAndTheExportedFileChosenIsShown()
        {
            Assert.True(ServiceRuns.Value);

            _program.Type("11", "button: Choose Report");
            _program.Type("3", "[3] button: Accept");
            var read = _program.Type("3", "item: TuningFactor");
            var shared = _program.Type(Number(read, "button: The ECG / support tag data"), "(share test share: ");
            var file = Regex.Match(shared.Substring(read.Length), @"\(share test share: (.*\.osrtur)\)").Groups[1].Value;
            Assert.Equal(Reports, Path.GetDirectoryName(file));
            Assert.Contains("<GTIN>4019999000041</GTIN>", File.ReadAllText(file));

            var removed = _program.Type("3", "button: Choose Report");
            _program.Type(Number(removed, "button: Choose Report"), "+++ Choose a file +++");
            var chosen = _program.Type("1 " + file, "item: TuningFactor");
            Assert.Contains("item: ReferenceLumenOutput | 4000", chosen.Substring(chosen.LastIndexOf("=== Reports ===", StringComparison.Ordinal)));
            _program.Type("back", "=== Home ===");
        }

        /// <summary>
        /// The monitoring data read from a driver is exported as a CSV file under the app's download folder.
        /// </summary>
        [Fact]
        public void MonitoringDataIsExportedAsCsvToTheDownloadFolder()
        {
            // bank 201: operating time 3600 s, start counter "not available", temperature 85 - 60
            var bank = new MemoryBank { MpcId = 201, Data = new ByteArray(new byte[] { 0x00, 0x00, 0x0E, 0x10, 0xFF, 0xFF, 0xFE, 85 }) };
            var report = MonitoringDataReportUtils.Instance.GetReport(null, new List<MemoryBank> { bank });

            var file = MonitoringDataReportUtils.Instance.CreateCsv(report, null).Result;

            Assert.Equal(Reports, Path.GetDirectoryName(file));
            var rows = File.ReadAllLines(file);
            Assert.Contains("Temperature", rows[0]);
            Assert.Matches(";1:00;[^;]+;25;$", rows[1]);
        }

        /// <summary>
        /// With the Bluetooth NFC reader chosen, its Scan runs (the permissions granted) and ends at its timeout, no
        /// reader being found.
        /// </summary>
        [Fact]
        public void BluetoothReaderScanEndsAtItsTimeout()
        {
            var log = Path.Combine(_program.Folder, "logcat.txt");
            int ScansEnded() => Regex.Matches(File.ReadAllText(log), @"\[BluetoothNfcReader OnScanTimeoutElapsed\]").Count;

            _program.Type("2", "Your Bluetooth is enabled");
            var before = ScansEnded();
            _program.Type("3", "=== Search Bluetooth Device ===");
            // the page scans as it opens; Scan is tapped once that scan has ended
            for (var deadline = DateTime.UtcNow.AddSeconds(30); ScansEnded() == before && DateTime.UtcNow < deadline;)
                Thread.Sleep(100);
            _program.Type("2", "[2] button: Scan (disabled)\n\n=== Search Bluetooth Device ===\n[1] menu\nList of Available Bluetooth Devices\n[2] button: Scan\n");
            Assert.Equal(before + 2, ScansEnded());
            _program.Type("back", "=== Home ===");
            _program.Type("2", "NFC Enable now?");
        }

        /// <summary>The number of the item of the last screen that shows <paramref name="text"/>.</summary>
        private static string Number(string screen, string text) =>
            Regex.Matches(screen, @"\[(\d+)\] " + Regex.Escape(text)).Last().Groups[1].Value;

        /// <summary>The online service (stubs/T4TService) on a free port of this machine, set as the app's service.</summary>
        internal static readonly Lazy<bool> ServiceRuns = new Lazy<bool>(() =>
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var args = new[] { "--urls", url, "--data", StartTests.Sample("stubs/T4TService/data"), "--uploads", Path.Combine(Path.GetTempPath(), "t4t-start-uploads"), "--Logging:LogLevel:Default=None" };
            new Thread(() => typeof(T4TService.DeviceCatalogue).Assembly.EntryPoint.Invoke(null, new object[] { args })) { IsBackground = true }.Start();
            CrossSettings.Current.AddOrUpdateValue(RestService.RestServiceUrlKey, url);
            using var client = new HttpClient();
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    return client.GetAsync(url + "/" + RestService.DDInfoPath).Result.IsSuccessStatusCode;
                }
                catch (AggregateException)
                {
                    Thread.Sleep(100);
                }
            }
            return false;
        });
    }
}
