/*
 * Decodes one memory bank through MonitoringDataReportUtils in a started test app, and checks both
 * the sectioned report and its flattened rows. The flat form begins with a title row for the
 * section, followed by one row per value. TestFileService implements IFileService on the local
 * disk, and its resource-copy members throw.
 */
using Syrovio.T4TField.Maui.Utils;
using Syrovio.TFTBackend.FileService.Contracts;
using Syrovio.TFTBackend.Nfc2.TagStructures;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;
using Xunit;

namespace Syrovio.T4TField.Maui.Tests;

/// <summary>
/// The monitoring-data report decodes the banks read from a driver by the layout the app ships.
/// </summary>
[Collection("app")]
public class ReportTests
{
    [Fact]
    public void ReadBanksGiveOneTitledSectionPerBankWithDecodedValues()
    {
        // Starts with nothing extra registered, so only the backend's and TestApp's own services
        // are present.
        TestApp.Start(services => { });

        // bank 201: operating time 3600 s, start counter "not available" (FF FF FE), temperature 85 - 60
        var bank = new MemoryBank { MpcId = 201, Data = new ByteArray(new byte[] { 0x00, 0x00, 0x0E, 0x10, 0xFF, 0xFF, 0xFE, 85 }) };

        var report = MonitoringDataReportUtils.Instance.GetReport(null, new List<MemoryBank> { bank });
        var rows = MonitoringDataReportUtils.Instance.GetFlatReport(report);

        // One bank gives one section, named from the shipped layout.
        var section = Assert.Single(report);
        Assert.Equal("Control gear", section.Name);
        Assert.Equal(new[] { "1:00", Resources.AppResources.F_NotAvailable, "25" }, section.ReportProperties.Select(p => p.Value));
        // rows[0] is the section title, so the three values follow at indexes 1 to 3, with
        // Temperature the third at index 3.
        Assert.Equal(FlatPropertyType.Title, rows[0].Type);
        Assert.Equal("Temperature", rows[3].Element1);
        // StartsWith allows a unit or suffix after the number.
        Assert.StartsWith("25", rows[3].Element2);
    }
}

/// <summary>
/// Files on the local disk (the platform's file store is not on this machine).
/// </summary>
internal sealed class TestFileService : IFileService
{
    public void CopyFile(Stream inStream, Stream outStream) => inStream.CopyTo(outStream);

    public void CopyResource(string resourceName, Stream outStream) => throw new NotSupportedException();

    public void CopyResource(string resourceName, string fileName) => throw new NotSupportedException();

    public void CopyStreamToFile(Stream inStream, string fileName)
    {
        // File.Create overwrites an existing file; using disposes it after the copy.
        using var file = File.Create(fileName);
        inStream.CopyTo(file);
    }

    public Stream GetStreamFromFile(string fileName) => File.OpenRead(fileName);

    public string ReadTextFile(string fileName) => File.ReadAllText(fileName);

    public byte[] ReadBinaryFile(string fileName) => File.ReadAllBytes(fileName);

    /// <summary>
    /// Deletes the folder and everything under it.
    /// </summary>
    public void DeleteAllConfigurationFiles(string folderPath) => Directory.Delete(folderPath, true);

    public void DeleteFile(string fileName) => File.Delete(fileName);

    public string CombinePath(params string[] values) => Path.Combine(values);

    /// <summary>
    /// CreateDirectory does nothing when the folder already exists.
    /// </summary>
    public void EnsureFolderExists(string resourceName) => Directory.CreateDirectory(resourceName);
}
