using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using MvvmCross;
using Syrovio.TFTBackend.ImportService.Contracts;
using Xunit;

namespace Syrovio.T4TField.Start.Tests
{
    [Collection(ProgramCollection.Name)]
    public class StartTests
    {
        private readonly RunningProgram _program;

        public StartTests(RunningProgram program) => _program = program;

        /// <summary>
        /// The program starts as `dotnet run` starts it, on a fresh phone: the liability warning first; once it is
        /// confirmed and the online services are declined, the home page shows its feature tiles.
        /// </summary>
        [Fact]
        public void StartShowsLiabilityThenOnlineServicesThenHomeWithItsFeatureTiles()
        {
            var screen = _program.AtStart;
            Assert.StartsWith("\n=== Liability & Warning ===", screen);
            Assert.True(screen.IndexOf("=== Online Services ===", StringComparison.Ordinal) > 0, screen);
            var home = screen.Substring(screen.LastIndexOf("=== Home ===", StringComparison.Ordinal));
            Assert.Contains("tap: File: read_ecg.png | Read", home);
            Assert.Contains("tap: File: tuning.png", home);
            Assert.Contains("tap: File: icon_clock.png | Power-on delay", home);
            Assert.Contains("tap: File: constant_lumen.png | Constant Lumen", home);
            Assert.Contains("tap: File: dimming.png", home);
        }

        /// <summary>
        /// With the sample driver's description imported (as the online services import it), the driver on the phone's
        /// NFC reader is read and shown on the home page, its tuning factor changed on the tuning page (by the slider, then
        /// by the light output typed in its popup, which moves the slider) and programmed: the tag holds the new value.
        /// </summary>
        [Fact]
        public void DriverIsReadAndItsTuningFactorProgrammedOnTheTag()
        {
            Assert.True(SampleImported.Value);

            _program.Type("3", "[3] button: Accept");
            _program.Type("3", "GTIN: 4019999000041");
            _program.Type("6", "Continue?");
            Assert.Contains("[2] slider: 100 (60 to 100)", _program.Type("1", "Programming Mode"));
            Assert.Contains("3200 Lumen\n560mA\n[2] slider: 80", _program.Type("2 80", "slider: 80"));
            _program.Type("3", "value: 3200 (2400 to 4000)");
            _program.Type("1 2800", "value: 2800");
            Assert.Contains("2800 Lumen\n490mA\n[2] slider: 70", _program.Type("3", "2800 Lumen"));
            _program.Type("4", "[3] button: Accept");
            _program.Type("3", "+++ The ECG device was programmed +++");
            _program.Type("1", "Programming Mode");

            // tuning factor: byte 1 of the tuning-factor bank at 0x180
            Assert.Equal(70, File.ReadAllBytes(Path.Combine(_program.Folder, "driver-tag.bin"))[0x181]);
            _program.Type("back", "=== Home ===");
            _program.Type("3", "[3] tap: File: read_ecg.png | Read");
        }

        /// <summary>
        /// Back on the phone's own NFC reader after the Bluetooth one was chosen on the home page, the driver is read again.
        /// </summary>
        [Fact]
        public void ThePhonesReaderChosenAgainReadsTheDriver()
        {
            Assert.True(SampleImported.Value);

            _program.Type("2", "Your Bluetooth is enabled");
            _program.Type("2", "NFC Enable now?");
            _program.Type("3", "[3] button: Accept");
            _program.Type("3", "GTIN: 4019999000041");
            _program.Type("3", "[3] tap: File: read_ecg.png | Read");
        }

        /// <summary>
        /// The copy page reads the driver on the reader as the source of a copy and shows it, ready to be written; the
        /// copy is then written onto the driver, and onto the second sample driver (another type) through the online
        /// service's family conversion: read back, that driver holds the first one's operating current.
        /// </summary>
        [Fact]
        public void CopyPageReadsTheDriverAsTheSourceOfACopyAndWritesIt()
        {
            Assert.True(SampleImported.Value);
            Assert.True(ReportTests.ServiceRuns.Value);

            _program.Type("10", "[3] button: UC READ");
            _program.Type("3", "[3] button: Accept");
            var copied = _program.Type("3", "Basic Code: LD 40");
            Assert.Contains("[4] button: UC WRITE\n", copied);
            _program.Type("4", "[3] button: Accept");
            Assert.DoesNotContain("Operation failed", _program.Type("3", "=== Copy/Clone ===").Substring(copied.Length));

            using (var tag = new TagOnReader("stubs/MauiHost/Nfc/locked-driver-tag.bin", _program.Folder))
            {
                var pasting = _program.Type("4", "[3] button: Accept");
                Assert.DoesNotContain("Operation failed", _program.Type("3", "=== Copy/Clone ===").Substring(pasting.Length));
                Assert.Equal(new byte[] { 0x02, 0xBC }, File.ReadAllBytes(tag.File)[0x101..0x103]); // 700 mA (its own: 500 mA)
            }
            _program.Type("back", "=== Home ===");
        }

        /// <summary>
        /// On the lock-memory page a service code is added (it is saved once it has a description), then deleted through
        /// the delete button of its row.
        /// </summary>
        [Fact]
        public void ServiceCodeIsAddedAndDeletedOnTheLockMemoryPage()
        {
            _program.Type("1", "Lock Memory");
            _program.Type("2", "=== Parameters ===");
            Assert.Contains("[7] button: Save (disabled)", _program.Type("2", "[7] button: Save"));
            _program.Type("1 Gate", "entry \"Description\": Gate");
            for (var i = 2; i <= 5; i++)
                _program.Type($"{i} {i}", $"[{i}] entry \"Code\": {i}");
            Assert.Contains("[4] tap: File: delete.png", _program.Type("7", "| Gate |"));
            _program.Type("4", "delete the password?: Gate?");
            var deleted = _program.Type("1", "=== Parameters ===");
            Assert.DoesNotContain("Gate", deleted.Substring(deleted.LastIndexOf("=== Parameters ===", StringComparison.Ordinal)));
            _program.Type("back", "=== Home ===");
        }

        /// <summary>
        /// Each feature tile of the sample driver opens its editor with the values read from the tag; a changed value
        /// is programmed onto the tag.
        /// </summary>
        [Fact]
        public void PowerOnDelayIsReadAndProgrammed()
        {
            Assert.Contains("[3] tap: 30\n[4] tap: 50", ReadDriverAndOpen("7"));
            _program.Type("3", "value: 30 (0 to 600)");
            _program.Type("1 45", "value: 45");
            _program.Type("3", "[3] tap: 45");
            ProgramAndGoHome("5");
            Assert.Equal(45, TagOnTheReader()[0x303]);
        }

        [Fact]
        public void ConstantLumenIsReadAndProgrammed()
        {
            Assert.Contains("[6] tap: 10\n[7] tap: 92%", ReadDriverAndOpen("8"));
            RaiseTheSecondLevel();
            _program.Type("3", "value: 123 (0 to 279)");
            _program.Type("1 150", "value: 150");
            _program.Type("3", "[3] tap: 150");
            ProgramAndGoHome("20");
            Assert.Equal(93, TagOnTheReader()[0x38A]);
            var read = ReadDriverAndOpen("8");
            Assert.Contains("Lamp operating time (x 10 h)\n[3] tap: 150\n", read.Substring(read.LastIndexOf("=== Constant Lumen ===", StringComparison.Ordinal)));
            _program.Type("back", "=== Home ===");
            _program.Type("3", "| Read");
        }

        [Fact]
        public void DimmingIsReadAndProgrammed()
        {
            Assert.Contains("[6] value: 60 (10 to 100)", ReadDriverAndOpen("9"));
            _program.Type("6 40", "[6] value: 40");
            ProgramAndGoHome("13");
            Assert.Equal(40, TagOnTheReader()[0x406]);
        }

        [Fact]
        public void LuminaireInformationIsReadAndProgrammed()
        {
            Assert.Contains("GTIN\n4019999000102\nIdentification Number\n1234567", ReadDriverAndOpen("12"));
            _program.Type("2 Hall B", "editor \"\": Hall B");
            ProgramAndGoHome("5");
            Assert.Equal("Hall B\0", System.Text.Encoding.UTF8.GetString(TagOnTheReader(), 0x48F, 7));
        }

        /// <summary>The report page reads the driver's monitoring banks and shows them decoded.</summary>
        [Fact]
        public void MonitoringDataIsReadAndReported()
        {
            Assert.True(SampleImported.Value);

            _program.Type("11", "Read Monitoring");
            _program.Type("4", "[3] button: Accept");
            var report = _program.Type("3", "Light source current");
            Assert.Contains("item: Operating time | 1234:00 h", report);
            Assert.Contains("item: Active power | 35.5 W", report);
            _program.Type("back", "=== Home ===");
            _program.Type("3", "| Read");
        }

        /// <summary>
        /// The second sample driver's constant lumen is locked by its service password: programming it asks for the
        /// current service code, refuses a wrong one and programs with the right one (1-2-3-4).
        /// </summary>
        [Fact]
        public void ServiceLockedFeatureIsProgrammedOnlyWithTheDriversServiceCode()
        {
            using var tag = new TagOnReader("stubs/MauiHost/Nfc/locked-driver-tag.bin", _program.Folder);
            _program.Type("1", "Lock Memory");
            _program.Type("2", "=== Parameters ===");
            _program.Type("2", "[7] button: Save");
            foreach (var entry in new[] { "1 Site", "2 9", "3 9", "4 9", "5 9" })
                _program.Type(entry, "entry");
            _program.Type("7", "| Site |");
            _program.Type("2", ""); // the code chosen as the current one
            _program.Type("back", "=== Home ===");

            ReadDriverAndOpen("8");
            RaiseTheSecondLevel();
            _program.Type("20", "did not authenticate the secret key");
            _program.Type("1", "Programming Mode");

            _program.Type("back", "=== Home ===");
            _program.Type("3", "| Read");
            _program.Type("1", "Lock Memory");
            _program.Type("2", "| Site |");
            _program.Type("3", "[7] button: Save"); // the code edited to the driver's
            foreach (var entry in new[] { "2 1", "3 2", "4 3", "5 4" })
                _program.Type(entry, "entry");
            _program.Type("7", "| Site |");
            _program.Type("back", "=== Home ===");
            ReadDriverAndOpen("8");
            RaiseTheSecondLevel();
            ProgramAndGoHome("20");
            Assert.Equal(93, File.ReadAllBytes(tag.File)[0x28A]);

            _program.Type("1", "Lock Memory");
            _program.Type("2", "| Site |");
            _program.Type("4", "delete the password?: Site?");
            _program.Type("1", "=== Parameters ===");
            _program.Type("back", "=== Home ===");
        }

        /// <summary>
        /// A driver read after another shows its own locks: the second sample driver, read after the first one, shows no
        /// Master lock on its Tuning tile (the first one's permissions are not kept).
        /// </summary>
        [Fact]
        public void DriverReadAfterAnotherShowsItsOwnLocks()
        {
            Assert.True(SampleImported.Value);
            _program.Type("3", "[3] button: Accept");
            _program.Type("3", "GTIN: 4019999000041");
            _program.Type("3", "| Read");

            using var tag = new TagOnReader("stubs/MauiHost/Nfc/locked-driver-tag.bin", _program.Folder);
            _program.Type("3", "[3] button: Accept");
            var read = _program.Type("3", "GTIN: 4019999000058");
            Assert.Contains("[6] tap: File: tuning.png", read.Substring(read.LastIndexOf("=== Home ===", StringComparison.Ordinal)));
            _program.Type("3", "| Read");
        }

        /// <summary>
        /// A production configuration opened with the app (the start's argument) is listed under "Open"; Inspect shows
        /// its report, Program writes it onto the driver, and it is deleted.
        /// </summary>
        [Fact]
        public void ProductionConfigurationOpenedWithTheAppIsListedInspectedProgrammedAndDeleted()
        {
            Assert.True(SampleImported.Value);
            using var tag = new TagOnReader("stubs/MauiHost/Nfc/driver-tag.bin", _program.Folder);
            Assert.True(Maui.Program.OpenFile(Sample("stubs/T4TService/data/osrtup/LD40-1050-NFC_production.osrtup")).Result);

            _program.Type("5", "LD40-1050-NFC_production.osrtup |");
            _program.Type("2", "[4] button: Program");
            Assert.Contains("item: HoldOnTime | 20", _program.Type("3", "item: HoldOnTime"));
            _program.Type("back", "[4] button: Program");
            _program.Type("4", "[3] button: Accept");
            _program.Type("3", "+++ The ECG device was programmed +++");
            _program.Type("1", "[4] button: Program");
            Assert.Equal(new byte[] { 0x01, 0xF4 }, File.ReadAllBytes(tag.File)[0x101..0x103]); // 500 mA

            _program.Type("back", "| File: delete.png");
            _program.Type("3", "LD40-1050-NFC_production.osrtup?");
            Assert.DoesNotContain("| File: delete.png", _program.Type("1", "=== Please select").Split("=== Please select").Last());
            _program.Type("back", "=== Home ===");
        }

        /// <summary>Reads the driver on the reader from the home page and opens the feature tile; returns the screen.</summary>
        private string ReadDriverAndOpen(string tile)
        {
            Assert.True(SampleImported.Value);
            _program.Type("3", "[3] button: Accept");
            _program.Type("3", "GTIN: ");
            return _program.Type(tile, "Programming Mode");
        }

        /// <summary>On the constant-lumen page: the second level from 92 % to 93 %.</summary>
        private void RaiseTheSecondLevel()
        {
            _program.Type("7", "value: 92 (90 to 94)");
            _program.Type("1 93", "value: 93");
            _program.Type("3", "[7] tap: 93%");
        }

        /// <summary>Programs the feature's changed values, then goes home and takes the driver off the home page.</summary>
        private void ProgramAndGoHome(string programmingButton)
        {
            _program.Type(programmingButton, "[3] button: Accept");
            _program.Type("3", "+++ The ECG device was programmed +++");
            _program.Type("1", "Programming Mode");
            _program.Type("back", "=== Home ===");
            _program.Type("3", "| Read");
        }

        private byte[] TagOnTheReader() => File.ReadAllBytes(Path.Combine(_program.Folder, "driver-tag.bin"));

        /// <summary>A copy of a sample tag put on the reader (the reader stand-in's setting) until disposed.</summary>
        private sealed class TagOnReader : IDisposable
        {
            public TagOnReader(string sample, string folder)
            {
                File = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".bin");
                System.IO.File.Copy(Sample(sample), File);
                Environment.SetEnvironmentVariable(MauiHost.Nfc.MobileNfcReader.ImageSettingName, File);
            }

            public string File { get; }

            public void Dispose() => Environment.SetEnvironmentVariable(MauiHost.Nfc.MobileNfcReader.ImageSettingName, null);
        }

        private static readonly Lazy<bool> SampleImported = new Lazy<bool>(() =>
            Directory.GetFiles(Sample("stubs/T4TService/data/dd"), "*.xml").All(description =>
            {
                using var xml = File.OpenRead(description);
                return Mvx.IoCProvider.Resolve<IImportService>().ImportFromDDStore(Path.GetFileName(description), xml, null).Result;
            }));

        /// <summary>A file of the repository by its path there.</summary>
        internal static string Sample(string path, [CallerFilePath] string source = null) =>
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", "..", path));
    }
}
