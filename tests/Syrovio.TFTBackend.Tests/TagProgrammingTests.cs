/*
 * Tests the programming service end to end over in-memory tags of the three layouts. Each test
 * lays out the raw tag bytes and stores a matching description. It then reads the device and its
 * values, changes them through the selected configuration's properties, programs the tag, and
 * checks the raw bytes and a fresh read by a new programming service. ReadValues links the steps:
 * the device read yields the selector, persistence finds the description, the configuration is
 * selected, and property values are filled from the tag. Tests share the static Mvx.IoCProvider
 * container, so the assembly attribute runs them one after another.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json.Linq;
using Syrovio.TFTBackend.BaseTypes;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.Nfc2;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Syrovio.TFTBackend.Tests
{
    /// <summary>
    /// A configuration is read from a tag, changed, written, and read back by a new programming service, for each of
    /// the three tag layouts.
    /// </summary>
    public class TagProgrammingTests
    {
        private static readonly byte[] GtinBytes = { 0x03, 0xAF, 0xA3, 0x9A, 0xEF, 0x3B }; // DeviceDescriptions.Gtin, most significant first

        [Fact]
        public void Nfc1TagKeepsNumbersBitFieldsAndByteOrder()
        {
            using var backend = new Backend();
            backend.Store("nfc1.xml", DeviceDescriptions.Xml(2, 1,
                DeviceDescriptions.Value("OTConfig-1:DefaultOpCurrent", 0, 0x40, 2),
                DeviceDescriptions.Value("SD-1:SDLevel", 0, 0x44, 0, bitOffset: 2, bitCount: 3),
                DeviceDescriptions.Value("SD-1:HoldTime", 0, 0x48, 2, lsb: true)));
            var tag = new MemoryTag(NfcTagType.NFC1, 512);
            // The identification bytes from 0x100 to 0x110 must match the description's GTIN and
            // versions, or ReadValues finds no description to select.
            tag.Put(0x100, GtinBytes);
            tag.Put(0x106, 2, 0);
            tag.Put(0x110, 1);
            tag.Put(0x40, 0x02, 0xBC);   // 700
            tag.Put(0x44, 0b1110_0111);  // bits 2..4 hold 1, the other bits are set
            tag.Put(0x48, 0x2C, 0x01);   // 300, least significant byte first

            var programming = backend.Programming(tag);
            var values = ReadValues(backend, programming, "OTConfig-1:DefaultOpCurrent", "SD-1:SDLevel", "SD-1:HoldTime");
            Assert.Equal(new ulong[] { 700, 1, 300 }, values.Select(p => p.IntValue));

            // These changes go into the properties of the selected configuration, which
            // ProgramConfiguration then writes.
            values[0].IntValue = 350;
            values[1].IntValue = 6;
            values[2].IntValue = 0x1234;
            programming.ProgramConfiguration(backend.Configuration.GetConfigurationProperties());

            // 350 is 0x015E, written most significant byte first like the 700 that was read.
            Assert.Equal(new byte[] { 0x01, 0x5E }, tag.Memory[0x40..0x42]);
            // 6 is 110 in binary, so bits 2 to 4 become 110 while bits 0, 1 and 5 to 7 keep their
            // set values, giving 1111_1011.
            Assert.Equal(0b1111_1011, tag.Memory[0x44]);
            // 0x1234 is written least significant byte first, as the HoldTime description asks.
            Assert.Equal(new byte[] { 0x34, 0x12 }, tag.Memory[0x48..0x4A]);
            // A second programming service reads the values back, so nothing held by the first one
            // can make the test pass.
            Assert.Equal(new ulong[] { 350, 6, 0x1234 }, ReadValues(backend, tag, "OTConfig-1:DefaultOpCurrent", "SD-1:SDLevel", "SD-1:HoldTime").Select(p => p.IntValue));
        }

        [Fact]
        public void Nfc2TagWritesTheChangedMemoryBankWithItsCrc()
        {
            using var backend = new Backend();
            backend.Store("nfc2.xml", DeviceDescriptions.Xml(2, 1,
                DeviceDescriptions.Value("SD-1:SDLevel", 0, 2, 0, bitOffset: 3, bitCount: 4),
                DeviceDescriptions.Value("OTConfig-3:DefaultOpCurrent", 1, 0, 2)));
            // SD-1:SDLevel lies in the bank at 0x100, byte 2, bits 3 to 6, where the image holds 5
            // << 3 | 0b111, so 5 is read. The current comes from the bank at 0x200, which starts
            // with 0x02, 0xBC, that is 700.
            var tag = Nfc2Image();

            var programming = backend.Programming(tag);
            var values = ReadValues(backend, programming, "SD-1:SDLevel", "OTConfig-3:DefaultOpCurrent");
            Assert.Equal(new ulong[] { 5, 700 }, values.Select(p => p.IntValue));

            values[0].IntValue = 9;
            values[1].IntValue = 350;
            programming.ProgramConfiguration(backend.Configuration.GetConfigurationProperties());

            Assert.Equal(new ulong[] { 9, 350 }, ReadValues(backend, tag, "SD-1:SDLevel", "OTConfig-3:DefaultOpCurrent").Select(p => p.IntValue));
            // The control register at 0x50 is nine data bytes plus the two CRC bytes. After
            // programming, its Prr field holds 3, where the image put 0.
            Assert.Equal(0x3u, new Nfc2.TagStructures.ControlRegister(tag.Read(0x50, 11)).Prr);
        }

        [Fact]
        public void Nfc3TagWritesOnlyUnlockedBlocks()
        {
            using var backend = new Backend();
            // Versions 3 and 1 match the hardware 1 and firmware 3 put at byte 28. CLO1 lies at
            // byte 8, which with 4-byte blocks is block 2.
            backend.Store("nfc3.xml", DeviceDescriptions.Xml(3, 1,
                DeviceDescriptions.Value("NFC3:Current", 0, 24, 2),
                DeviceDescriptions.Value("NFC3:CLO1", 0, 8, 1)));
            var tag = new MemoryTag(NfcTagType.NFC3, 128);
            tag.Put(24, 0xBC, 0x02);                     // current 700, least significant byte first
            tag.Put(28, 1, 3);                            // HW, FW
            tag.Put(30, GtinBytes.Reverse().ToArray());   // GTIN, least significant byte first
            tag.Put(8, 80);                               // CLO level 1
            tag.Put(68, 0x8A, 0xAA, 0xAA, 0xAA);          // every block writable but block 2, which holds CLO1

            var programming = backend.Programming(tag);
            var values = ReadValues(backend, programming, "NFC3:Current", "NFC3:CLO1");
            Assert.Equal(new ulong[] { 700, 80 }, values.Select(p => p.IntValue));

            values[0].IntValue = 350;
            values[1].IntValue = 90;
            programming.ProgramConfiguration(backend.Configuration.GetConfigurationProperties());

            // The current changed to 350 while CLO1 kept 80, because block 2 may not be written.
            // ProgramConfiguration returns without throwing all the same.
            Assert.Equal(new ulong[] { 350, 80 }, ReadValues(backend, tag, "NFC3:Current", "NFC3:CLO1").Select(p => p.IntValue));
        }

        [Fact]
        public void Nfc2TagWithABadMemoryBankCrcIsRefused()
        {
            using var backend = new Backend();
            backend.Store("nfc2.xml", DeviceDescriptions.Xml(2, 1, DeviceDescriptions.Value("OTConfig-3:DefaultOpCurrent", 1, 0, 2)));
            var tag = Nfc2Image();
            // Flipping every bit of the first byte of the bank at 0x200 breaks that bank's CRC.
            tag.Memory[0x200] ^= 0xFF;

            // A checked read refuses the tag with error code -14, while passing false as the
            // second argument reads the same image without failing.
            var error = Assert.Throws<BaseTypes.Exceptions.OperationFailedException>(() => backend.Programming(tag).ReadDevice(CancellationToken.None));
            Assert.Equal(-14, error.ErrorCode);
            Assert.True(backend.Programming(tag).ReadDevice(CancellationToken.None, false).IsValid);
        }

        [Fact]
        public void Nfc2TagOfADeviceOutsideTheCatalogueIsStillIdentified()
        {
            using var backend = new Backend();

            // No description is stored, yet reading the tag still yields its selector; only the
            // persistence search comes back empty.
            var selector = backend.Programming(Nfc2Image()).ReadDevice(CancellationToken.None);

            Assert.Equal(new EcgSelector(DeviceDescriptions.Gtin, 2, 1), selector);
            Assert.Null(backend.Persistence.SelectDevice(selector).Result);
        }

        [Fact]
        public void ProgrammingResultSentToTheOnlineServiceNamesTheDriverProgrammed()
        {
            using var backend = new Backend();
            backend.Store("nfc2.xml", DeviceDescriptions.Xml(2, 1, DeviceDescriptions.Value("OTConfig-3:DefaultOpCurrent", 1, 0, 2)));
            // Online services are switched on and pointed at the in-memory service. Its HttpClient
            // is handed to the programming service, so the result is posted there.
            backend.Settings.AddOrUpdateValue("IsOnlineServicesActive", true);
            backend.Settings.AddOrUpdateValue(RestService.RestService.RestServiceUrlKey, OnlineService.Url);
            var service = new OnlineService();
            var programming = backend.Programming(Nfc2Image(), new HttpClient(service));
            ReadValues(backend, programming, "OTConfig-3:DefaultOpCurrent")[0].IntValue = 350;

            programming.ProgramConfiguration(backend.Configuration.GetConfigurationProperties());

            // The test blocks on the posted bodies for up to 10 seconds, so a post sent after
            // ProgramConfiguration returns is still seen. When the token is cancelled, the wait
            // ends with an exception instead of hanging.
            var posted = service.Posted.GetConsumingEnumerable(new CancellationTokenSource(10000).Token).First(p => p.Path == RestService.RestService.ProgrammingResultPath);
            var result = JObject.Parse(posted.Body);
            // The posted JSON must carry a result of 0 together with the programmed device's GTIN,
            // firmware 2 and hardware 1.
            Assert.Equal(("0", DeviceDescriptions.Gtin.ToString(), "2", "1"), ((string)result["result"], (string)result["gtin"], (string)result["fw"], (string)result["hw"]));
        }

        /// <summary>
        /// Reads the device on the tag with a (new) programming service, selects its configuration as the app does, and
        /// returns the named properties with the values read.
        /// </summary>
        private static List<EcgProperty> ReadValues(Backend backend, MemoryTag tag, params string[] names)
        {
            return ReadValues(backend, backend.Programming(tag), names);
        }

        private static List<EcgProperty> ReadValues(Backend backend, ProgrammingService.ProgrammingService programming, params string[] names)
        {
            EcgSelector selector = programming.ReadDevice(CancellationToken.None);
            // Every test's tag carries the description's GTIN, so any other value means the
            // identification bytes were misread.
            Assert.Equal(DeviceDescriptions.Gtin, selector.Gtin);

            // SelectDevice yields null when no description matches, and selecting its
            // configuration then cannot succeed, so each caller stores a matching description
            // first.
            var device = backend.Persistence.SelectDevice(selector).Result;
            backend.Configuration.SelectConfiguration(backend.Persistence.GetDeviceConfiguration(device));
            var properties = backend.Configuration.GetConfigurationProperties().ToList();
            // Fills these property objects from the tag. Callers change the returned objects and
            // rely on them being the ones GetConfigurationProperties later hands to
            // ProgramConfiguration.
            programming.GetPropertyValues(properties);
            return names.Select(name => properties.Single(p => p.PropertyName == name)).ToList();
        }

        /// <summary>
        /// An NFC2 tag: identification registers and table of content (two banks of 8 bytes at 0x100 and 0x200), status
        /// register (driver off) at 0x40, control register at 0x50; every area ends in its CRC.
        /// </summary>
        private static MemoryTag Nfc2Image()
        {
            var tag = new MemoryTag(NfcTagType.NFC2, 8192);
            // Every area is written through PutWithCrc, because a wrong CRC makes a checked read
            // refuse the tag, as the bad-CRC test shows.
            PutWithCrc(tag, 0, new byte[] { 0x10 }.Concat(GtinBytes).Concat(new byte[] { 2, 0, 1, 2, 2, 0x00, 0x40, 0x00, 0x50, 0x10, 0x00 }).ToArray());
            PutWithCrc(tag, 20, 0x00, 1, 1, 8, 0x01, 0x00, 0x00, 4, 1, 8, 0x02, 0x00);
            PutWithCrc(tag, 0x40, 0x00, 0x00);
            PutWithCrc(tag, 0x50, 0, 0, 0, 0, 0, 0, 0, 0, 0);
            // Byte 2 of the first bank holds 5 in bits 3 to 6 with the three low bits set. The
            // second bank starts with 700, most significant byte first.
            PutWithCrc(tag, 0x100, 0, 0, 5 << 3 | 0b111, 0, 0, 0, 0, 0);
            PutWithCrc(tag, 0x200, 0x02, 0xBC, 0, 0, 0, 0, 0, 0);
            return tag;
        }

        /// <summary>
        /// Appends the CRC-16/CCITT-FALSE of the data through ByteArray.AddUshort and writes the
        /// data and its CRC together at the address.
        /// </summary>
        private static void PutWithCrc(MemoryTag tag, int address, params byte[] data)
        {
            var area = new ByteArray(data);
            area.AddUshort(CrcValidator.CalcCrc16CcittFalse(area, area.Count));
            tag.Write(address, area);
        }
    }
}
