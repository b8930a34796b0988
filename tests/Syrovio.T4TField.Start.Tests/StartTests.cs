using System;
using System.IO;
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
        /// copy is then written onto the driver.
        /// </summary>
        [Fact]
        public void CopyPageReadsTheDriverAsTheSourceOfACopyAndWritesIt()
        {
            Assert.True(SampleImported.Value);

            _program.Type("10", "[3] button: UC READ");
            _program.Type("3", "[3] button: Accept");
            var copied = _program.Type("3", "Basic Code: LD 40");
            Assert.Contains("[4] button: UC WRITE\n", copied);
            _program.Type("4", "[3] button: Accept");
            Assert.DoesNotContain("Operation failed", _program.Type("3", "=== Copy/Clone ===").Substring(copied.Length));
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

        private static readonly Lazy<bool> SampleImported = new Lazy<bool>(() =>
        {
            var description = FindDescription();
            using (var xml = File.OpenRead(description))
                return Mvx.IoCProvider.Resolve<IImportService>().ImportFromDDStore(Path.GetFileName(description), xml, null).Result;
        });

        private static string FindDescription([CallerFilePath] string source = null) =>
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", "..", "stubs", "T4TService", "data", "dd", "LD40-1050-NFC_FW3_HW2.xml"));
    }
}
