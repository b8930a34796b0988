// Stand-in for the online service's conversions: a read tag (osrtur, as the backend's DeviceDescriptionFileLoader
// writes it) into a configuration (osrtup: the driver's device description whose values carry the values read), an
// osrtup into a report (the app's report XML: sections of values), and an osrtup into its variant for another driver
// of the family (that driver's description carrying the values both have).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Syrovio.TFTBackend.ConfigurationService;
using Syrovio.TFTBackend.Nfc3.Tag;
using Syrovio.TFTBackend.Nfc3.Tag.Operations;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;

namespace T4TService
{
    public class Conversions
    {
        private readonly DeviceCatalogue _catalogue;

        public Conversions(DeviceCatalogue catalogue)
        {
            _catalogue = catalogue;
        }

        /// <summary>
        /// The osrtup of a read tag, or null when the store has no description of the driver. NFC1 and NFC3 values are
        /// taken by name (NFC3 decoded from the tag content by the backend's NFC3 layout), NFC2 values from the memory
        /// banks as the description's allocations place them (bank = place in the table of content).
        /// </summary>
        public string OsrtupFromOsrtur(string osrtur)
        {
            var tag = XDocument.Parse(osrtur).Root;
            var description = _catalogue.Find((long)tag.Element("GTIN"), (byte)(int)tag.Element("FW_Major"), (byte)(int)tag.Element("HW_Major"));
            if (description.Xml == null)
                return null;

            var ecg = EcgDescription(XDocument.Parse(description.Xml).Root);
            Func<XElement, string> valueOf;
            switch ((string)tag.Element("TagType"))
            {
                case "NFC1":
                    var nfc1Values = tag.Elements("Property").ToDictionary(p => (string)p.Attribute("Name"), p => (string)p.Attribute("Value"));
                    valueOf = value => nfc1Values.GetValueOrDefault((string)value.Attribute("PgmName"));
                    break;
                case "NFC2":
                    var banks = tag.Elements("MemoryBank").Select(b => Convert.FromHexString(b.Value)).ToList();
                    valueOf = value => ReadAllocatedValue(value, banks);
                    break;
                case "NFC3":
                    var nfc3Tag = new Nfc3Tag();
                    var operations = new LowLevelOperationsNfc3(null, null);
                    operations.ReadFromSrec(nfc3Tag, new ByteArray(Convert.FromHexString(tag.Element("Content").Value)));
                    operations.ReadContentPropertyValues(nfc3Tag);
                    valueOf = value => nfc3Tag.ContentPropertyValues.TryGetValue((string)value.Attribute("PgmName"), out long v) ? v.ToString() : null;
                    break;
                default:
                    throw new FormatException("unknown tag type");
            }

            foreach (var value in AllocatedValues(ecg))
            {
                var setValue = valueOf(value);
                if (setValue != null)
                    value.Element("Format")?.Elements().FirstOrDefault()?.SetAttributeValue("SetValue", setValue);
            }

            var metaData = new XElement("MetaData",
                new XElement("DeviceTypeName", description.Configuration.LuminaireName),
                new XElement("NfcTagSerial", (string)tag.Element("NfcTagSerial")),
                new XElement("SerialNumber", (string)tag.Element("SerialNumber")));
            return Osrtup(metaData, ecg);
        }

        /// <summary>
        /// The report of an osrtup: its driver's metadata, and one section per group of values (the part of the name
        /// before ':'), enabled when the group's Enable value is set.
        /// </summary>
        public string ReportFromOsrtup(string osrtup)
        {
            var configuration = new DeviceDescriptionFileLoader().Deserialize(osrtup);
            var report = new XElement("ECGReport", new XElement("MetaData",
                new XElement("BasicCode", configuration.BasicCode),
                new XElement("DeviceTypeName", configuration.LuminaireName),
                new XElement("GTIN", configuration.Gtin),
                new XElement("FW_Major", configuration.Selector.FWVersion),
                new XElement("HW_Major", configuration.Selector.HWVersion)));

            foreach (var group in configuration.PropertyDictonary.Values.Where(p => p.PropertyName.Contains(':')).GroupBy(p => p.PropertyName.Split(':')[0]))
            {
                var section = new XElement("Section", new XAttribute("Name", group.Key));
                var enable = group.FirstOrDefault(p => p.PropertyName.EndsWith(":Enable", StringComparison.Ordinal));
                if (enable != null)
                    section.Add(new XAttribute("Enabled", enable.Value.IntValue != 0 ? "true" : "false"));
                section.Add(group.Where(p => p != enable).Select(p => new XElement("Value",
                    new XAttribute("Name", p.PropertyName.Substring(group.Key.Length + 1)),
                    new XAttribute("Value", p.Value.ProgrammingValue.ToString()),
                    new XAttribute("Unit", ""))));
                report.Add(section);
            }

            return new XDocument(new XElement("Report", report)).ToString();
        }

        /// <summary>
        /// The family variant of an osrtup for the driver given by GTIN, firmware and hardware major version: that
        /// driver's description with the osrtup's values of the names both have, and the osrtup's metadata (production
        /// passwords); null when the store has no description of the driver.
        /// </summary>
        public string FamilyVariant(string osrtup, long gtin, byte fwMajor, byte hwMajor)
        {
            var source = new DeviceDescriptionFileLoader().Deserialize(osrtup);
            var description = _catalogue.Find(gtin, fwMajor, hwMajor);
            if (description.Xml == null)
                return null;

            var ecg = EcgDescription(XDocument.Parse(description.Xml).Root);
            foreach (var value in AllocatedValues(ecg))
            {
                if (source.PropertyDictonary.TryGetValue((string)value.Attribute("PgmName"), out var property))
                    value.Element("Format")?.Elements().FirstOrDefault()?.SetAttributeValue("SetValue", property.Value.ProgrammingValue.ToString());
            }

            var root = XDocument.Parse(osrtup).Root;
            return Osrtup(root.Name == "LuminaireDescription" ? new XElement(root.Element("MetaData")) : new XElement("MetaData"), ecg);
        }

        private static string Osrtup(XElement metaData, XElement ecgDescription)
        {
            return new XDocument(new XElement("LuminaireDescription", metaData, new XElement("ECGDescriptions", ecgDescription))).ToString();
        }

        private static XElement EcgDescription(XElement root)
        {
            return root.Element("ECGDescriptions")?.Descendants("ECGDescription").First() ?? root;
        }

        private static IEnumerable<XElement> AllocatedValues(XElement ecgDescription)
        {
            return ecgDescription.Descendants("Allocation").Where(a => (string)a.Attribute("Interface") == "NFC").Select(a => a.Parent).ToList();
        }

        /// <summary>
        /// A value of an NFC2 memory bank by its allocation: a bit field, a hex array (HexBytes format) or a number,
        /// most significant byte first unless NetworkByteOrder is false; null when it lies outside the banks read.
        /// </summary>
        private static string ReadAllocatedValue(XElement value, List<byte[]> banks)
        {
            var allocation = value.Element("Allocation");
            int bank = (int?)allocation.Element("MemAddress")?.Attribute("Bank") ?? 0;
            int offset = (int?)allocation.Element("MemAddress")?.Attribute("Byte") ?? 0;
            int bit = (int?)allocation.Element("MemAddress")?.Attribute("Bit") ?? 0;
            int byteCount = (int?)allocation.Element("Size")?.Attribute("ByteCount") ?? 0;
            int bitCount = (int?)allocation.Element("Size")?.Attribute("BitCount") ?? 0;
            if (bank >= banks.Count || offset + Math.Max(byteCount, 1) > banks[bank].Length)
                return null;

            var data = banks[bank];
            if (bitCount != 0)
                return ((data[offset] >> bit) & ((1 << bitCount) - 1)).ToString();

            var bytes = data.Skip(offset).Take(byteCount).ToArray();
            if (value.Element("Format")?.Elements().FirstOrDefault()?.Name == "HexBytes")
                return Convert.ToHexString(bytes);
            if ((string)allocation.Attribute("NetworkByteOrder") == "false")
                Array.Reverse(bytes);
            return bytes.Aggregate(0UL, (number, b) => (number << 8) | b).ToString();
        }
    }
}
