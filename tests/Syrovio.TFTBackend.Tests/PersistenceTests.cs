/*
 * Tests how persistence picks a stored device description from a selector of GTIN, firmware and
 * hardware, and that deleting a description removes it from that search.
 */
using Syrovio.TFTBackend.BaseTypes;
using Xunit;

namespace Syrovio.TFTBackend.Tests
{
    public class PersistenceTests
    {
        [Fact]
        public void ADeviceIsFoundByGtinAndFirmwareAndPreferablyHardware()
        {
            using var backend = new Backend();
            backend.Store("hw1.xml", DeviceDescriptions.Xml(2, 1));
            backend.Store("hw3.xml", DeviceDescriptions.Xml(2, 3, DeviceDescriptions.Value("SD-1:SDLevel", 0, 1, 1)));

            // The two descriptions share the GTIN and firmware 2 and differ only in hardware, so
            // an exact hardware match picks hw3 and hw1 respectively.
            Assert.Equal("hw3.xml", backend.Persistence.SelectDevice(new EcgSelector(DeviceDescriptions.Gtin, 2, 3)).Result.FileName);
            Assert.Equal("hw1.xml", backend.Persistence.SelectDevice(new EcgSelector(DeviceDescriptions.Gtin, 2, 1)).Result.FileName);
            // Hardware 7 matches neither description, yet one is still returned because GTIN and
            // firmware agree. A different firmware or a different GTIN finds nothing.
            Assert.NotNull(backend.Persistence.SelectDevice(new EcgSelector(DeviceDescriptions.Gtin, 2, 7)).Result);
            Assert.Null(backend.Persistence.SelectDevice(new EcgSelector(DeviceDescriptions.Gtin, 5, 1)).Result);
            Assert.Null(backend.Persistence.SelectDevice(new EcgSelector(DeviceDescriptions.Gtin + 1, 2, 1)).Result);
        }

        [Fact]
        public void ADeletedDeviceIsNoLongerFound()
        {
            using var backend = new Backend();
            backend.Store("hw1.xml", DeviceDescriptions.Xml(2, 1));
            var device = backend.Persistence.SelectDevice(new EcgSelector(DeviceDescriptions.Gtin, 2, 1)).Result;

            // Deletion goes by the Id that the search returned, and Wait makes sure it has
            // finished before the search is repeated.
            backend.Persistence.DeleteConfiguration(device.Id).Wait();

            Assert.Null(backend.Persistence.SelectDevice(new EcgSelector(DeviceDescriptions.Gtin, 2, 1)).Result);
        }
    }
}
