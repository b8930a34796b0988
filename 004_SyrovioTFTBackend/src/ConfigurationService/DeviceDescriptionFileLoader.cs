/*
 * Turns an XML device description into a Configuration, and writes the contents of one NFC tag
 * that was read back out as an XML document. Deserialize accepts either an envelope root, which
 * may also carry OEM and rework codes, or a bare ECGDescription root. It fills the metadata,
 * permissions, operating modes and the NFC-allocated properties in that order, all into one shared
 * Configuration. Three GetAttributeOrDefault overloads and GetSubValue do all attribute parsing,
 * and the chosen overload decides whether a value is read as text, integer or floating point.
 * GenerateOsrturFromTag is independent of the reading path and serialises whichever tag object it
 * is given.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Syrovio.TFTBackend.BaseTypes;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.Nfc1.Tag;
using Syrovio.TFTBackend.Nfc2.Tag;
using Syrovio.TFTBackend.Nfc3.Tag;

namespace Syrovio.TFTBackend.ConfigurationService;

public class DeviceDescriptionFileLoader
{
    /// <summary>
    /// Parses the whole string at once, so malformed XML throws from XDocument.Load before any
    /// field of the result is set.
    /// </summary>
    public Configuration Deserialize(string xmlDeviceDescription)
    {
        var result = new Configuration();

        using (var reader = new StringReader(xmlDeviceDescription))
        {
            var doc = XDocument.Load(reader);
            // The dictionary has to exist before ReadMetaData, because ReadMetaData adds the
            // RatedDimmingRange entry to it.
            result.PropertyDictonary = new Dictionary<string, EcgProperty>(100);

            // Password codes are read from the document root, not from the description element
            // chosen below, so they are only found in the envelope form.
            ReadProductionPasswords(result, doc.Root);

            // For an envelope with no ECGDescription inside, desc is null and the Element call on
            // the next line throws.
            var desc = GetEcgDescription(doc.Root);

            ReadMetaData(result, desc.Element("MetaData"));
            ReadPermissions(result, desc.Element("Permissions"));
            ReadOperatingModes(result, desc.Element("OperatingModes"));

            // Dictionary.Add throws on a repeated PgmName, including a property named
            // RatedDimmingRange, which ReadMetaData has already added.
            foreach (var ecgProperty in ReadProperties(desc))
            {
                Logger.Trace("Property " + ecgProperty.PropertyName);
                result.PropertyDictonary.Add(ecgProperty.PropertyName, ecgProperty);
            }
        }

        return result;
    }

    /// <summary>
    /// Writes the raw content of a tag that was read (the one tag given) as an osrtur file: an XML document naming the
    /// tag layout and identity and holding the tag's areas as hex bytes with their addresses (NFC1: the property values
    /// by name). An NFC1 tag keeps the stream as its OsrturStream.
    /// </summary>
    public MemoryStream GenerateOsrturFromTag(Nfc1Tag nfc1Tag, Nfc2Tag nfc2Tag, Nfc3Tag nfc3Tag)
    {
        var root = new XElement("Osrtur");

        // Only the first non-null tag, checked in the order NFC1, NFC2, NFC3, is written. When all
        // three are null, the document holds just an empty Osrtur root.
        if (nfc1Tag != null)
        {
            var ids = nfc1Tag.DeviceIdentificationRegistersNfc1;
            // A missing NFC1 identification block is written as GTIN, FW and HW values of 0
            // instead of failing.
            root.Add(new XElement("TagType", "NFC1"), OsrturIdentity(nfc1Tag.NfcTagSerial, nfc1Tag.SerialNumber, ids?.Gtin ?? 0, ids?.FwMajorVersion ?? 0, ids?.HwMajorVersion ?? 0));
            root.Add((nfc1Tag.ContentPropertiesValues ?? new Dictionary<string, long>()).Select(p => new XElement("Property", new XAttribute("Name", p.Key), new XAttribute("Value", p.Value))));
        }
        else if (nfc2Tag != null)
        {
            var ids = nfc2Tag.DeviceIdentificationRegisters;
            root.Add(new XElement("TagType", "NFC2"), OsrturIdentity(nfc2Tag.NfcTagSerial, nfc2Tag.SerialNumber, ids.Gtin, ids.FwMajorVersion, ids.HwMajorVersion));
            // The status register is written with a valid or invalid State from its CRC check, and
            // no data bytes.
            root.Add(OsrturMemory("StatusRegister", ids.StatusRegisterStartAddress, nfc2Tag.StatusRegister.CrcIsCorrect ? "valid" : "invalid", null));
            root.Add(OsrturMemory("ControlRegister", ids.ControlRegisterStartAddress, null, nfc2Tag.ControlRegister.GetMemoryArea()));
            // The loop stops at the shorter of the bank list and the table of contents, so with 3
            // banks and 2 entries only 2 MemoryBank elements are written. Entry i supplies the
            // address, Id and Version for bank i.
            for (int i = 0; i < (nfc2Tag.MemoryBanks?.Count ?? 0) && i < nfc2Tag.TableOfContent.ContentTable.Count; ++i)
            {
                var tocEntry = nfc2Tag.TableOfContent.ContentTable[i];
                // A null bank yields an element that has its attributes but no hex text.
                var bank = OsrturMemory("MemoryBank", tocEntry.MbBaseAddress, null, nfc2Tag.MemoryBanks[i]?.GetMemoryArea());
                bank.Add(new XAttribute("Id", tocEntry.MpcId), new XAttribute("Version", tocEntry.MpcVersion));
                root.Add(bank);
            }
        }
        else if (nfc3Tag != null)
        {
            var content = nfc3Tag.TagContent;
            root.Add(new XElement("TagType", "NFC3"), OsrturIdentity(nfc3Tag.NfcTagSerial, nfc3Tag.SerialNumber, (long)content.Gtin.Value, (byte)content.FW.Value, (byte)content.HW.Value));
            root.Add(OsrturMemory("Content", 0, null, content.StoredTagData));
        }

        var stream = new MemoryStream();
        new XDocument(root).Save(stream);
        // The position is rewound so that a reader of the returned stream starts at the XML
        // declaration and not at the end.
        stream.Position = 0;
        if (nfc1Tag != null)
            nfc1Tag.OsrturStream = stream;
        return stream;
    }

    /// <summary>
    /// Yields the five identity elements in a fixed order. Null serials become empty elements, so
    /// each element is always present.
    /// </summary>
    private static IEnumerable<XElement> OsrturIdentity(string nfcTagSerial, string serialNumber, long gtin, byte fwMajor, byte hwMajor)
    {
        yield return new XElement("NfcTagSerial", nfcTagSerial ?? "");
        yield return new XElement("SerialNumber", serialNumber ?? "");
        yield return new XElement("GTIN", gtin);
        yield return new XElement("FW_Major", fwMajor);
        yield return new XElement("HW_Major", hwMajor);
    }

    private static XElement OsrturMemory(string name, int address, string state, IEnumerable<byte> data)
    {
        // The address is written as 0x followed by at least four upper-case hex digits, for
        // example 64 becomes 0x0040 and 70000 becomes 0x11170.
        var element = new XElement(name, new XAttribute("Address", "0x" + address.ToString("X4")));
        if (state != null)
            element.Add(new XAttribute("State", state));
        if (data != null)
            element.Add(Convert.ToHexString(data.ToArray()));
        return element;
    }

    /// <summary>
    /// Both passwords start as uint.MaxValue, which marks them as not set. They stay that way
    /// unless the root is LuminaireDescription and contains MetaData/OEM.
    /// </summary>
    private void ReadProductionPasswords(Configuration configuration, XElement rootElement)
    {
        configuration.NewMasterPassword = uint.MaxValue;
        configuration.OldMasterPassword = uint.MaxValue;

        if (rootElement.Name != "LuminaireDescription")
        {
            return;
        }

        var oem = rootElement.Element("MetaData")?.Element("OEM");
        if (oem == null)
            return;

        // The attribute goes through the long parser, so decimal and 0x-prefixed hex values both
        // work. Text that cannot be parsed becomes 0, not the default.
        configuration.NewMasterPassword = (uint)GetAttributeOrDefault(oem, "code", uint.MaxValue);

        var rework = rootElement.Element("MetaData")?.Element("Rework");
        if (rework != null)
            configuration.OldMasterPassword = (uint)GetAttributeOrDefault(rework, "code", uint.MaxValue);

        // If there is an OEM code but no rework code, the old password copies the new one, for
        // example OEM code 0x1234 sets both passwords to 0x1234.
        if (configuration.NewMasterPassword != uint.MaxValue && configuration.OldMasterPassword == uint.MaxValue)
        {
            configuration.OldMasterPassword = configuration.NewMasterPassword;
        }
    }

    /// <summary>
    /// Inside an envelope, the first ECGDescription found at any depth under ECGDescriptions is
    /// used, and null is returned if there is none. Any other root is taken to be the description
    /// itself.
    /// </summary>
    private XElement GetEcgDescription(XElement rootElement)
    {
        // Is an EcgDescription in envelope
        var ecgDescriptioinElement = rootElement.Element("ECGDescriptions");

        if (ecgDescriptioinElement != null)
        {
            return ecgDescriptioinElement.Descendants("ECGDescription").FirstOrDefault();
        }

        // Is just an ECGDescription
        return rootElement;
    }

    /// <summary>
    /// GTIN, FW_Major and HW_Major are required: if one is missing, Parse receives null and throws,
    /// and a FW or HW value above 255 overflows byte.Parse. The other fields can be null.
    /// </summary>
    private void ReadMetaData(Configuration configuration, XElement metadata)
    {

        configuration.LuminaireName = metadata.Element("DeviceTypeName")?.Value;
        configuration.Gtin = new Gtin(long.Parse(metadata.Element("GTIN")?.Value));

        var fwMajor = byte.Parse(metadata.Element("FW_Major")?.Value);

        var hwMajor = byte.Parse(metadata.Element("HW_Major")?.Value);

        configuration.Selector = new EcgSelector(configuration.Gtin.GtinValue, fwMajor, hwMajor);

        configuration.BasicCode = metadata.Element("BasicCode")?.Value;
        configuration.DeviceDescription = metadata.Element("DeviceDescription")?.Value;

        // Empty InterfaceType elements are dropped, so the list holds only non-empty texts in
        // document order.
        configuration.InterfaceTypes = metadata.Elements("InterfaceType").Select(x => x?.Value).Where(x => !String.IsNullOrEmpty(x)).ToList();
        configuration.ImageFileName = metadata.Element("ImageFileName")?.Value;
        var ratedDimmingRange = ReadRatedDimmingRange(metadata.Element("RatedDimmingRange"));
        // The RatedDimmingRange property is added here, before the NFC properties, so its name is
        // taken in the dictionary.
        configuration.PropertyDictonary.Add(ratedDimmingRange.PropertyName, ratedDimmingRange);
    }

    /// <summary>
    /// With no element the range is 0 to 100. Attribute values are rounded to whole numbers, for
    /// example Min="0.6" gives 1. Based on the argument order in ReadScaleProperty, offset,
    /// exponent, off, default and set value are 0 and the multiplier is 1.
    /// </summary>
    private EcgProperty ReadRatedDimmingRange(XElement element)
    {
        int min = 0;
        int max = 100;
        if (element != null)
        {
            min = (int)Math.Round(GetAttributeOrDefault(element, "Min", 0d));
            max = (int)Math.Round(GetAttributeOrDefault(element, "Max", 100d));
        }
        var result = new EcgProperty()
        {
            PropertyName = "RatedDimmingRange",
            Value = new ScalePropertyValue(0, 1, 0, min, max, 0, 0, 0)
        };

        return result;
    }

    /// <summary>
    /// The dictionary is created even when the element is missing, so later code always finds an
    /// empty dictionary and never null.
    /// </summary>
    private void ReadPermissions(Configuration configuration, XElement permissions)
    {
        Logger.Trace("ReadPermissions:");
        configuration.PermissionsDictonary = new Dictionary<string, Permission>(5);

        if (permissions == null)
            return;

        foreach (XElement permission in permissions.Elements())
        {
            // The element text is used as the key and the Value attribute as its value. A missing
            // Value attribute or a repeated key throws, which aborts Deserialize.
            string permissionKey = permission.Value;
            string permissionValue = permission.Attribute("Value").Value;
            var newPermission = new Permission(permissionKey, permissionValue);

            configuration.PermissionsDictonary.Add(permissionKey, newPermission);
            Logger.Trace("Permission: " + permissionKey + " - " + permissionValue);
        }
    }

    private void ReadOperatingModes(Configuration configuration, XElement operatingModes)
    {
        Logger.Trace("ReadOperatingModes:");
        configuration.OperatingModesDictonary = new Dictionary<string, OperatingMode>(5);

        if (operatingModes == null)
            return;

        // Child elements without a Name attribute are skipped without a message. A repeated name
        // makes Add throw.
        foreach (var operatingMode in operatingModes.Elements())
        {
            var nameAttribute = operatingMode.Attribute("Name");
            if (nameAttribute != null)
            {
                string name = nameAttribute.Value;
                var mode = new OperatingMode(name);
                ReadOperatingModeReferenceProperties(mode, operatingMode);

                configuration.OperatingModesDictonary.Add(name, mode);
                Logger.Trace("Operating Mode: " + name);
            }
        }
    }

    /// <summary>
    /// Every child must have both Ref and Value attributes. A missing one, or a Ref that appears
    /// twice in the same mode, throws.
    /// </summary>
    private void ReadOperatingModeReferenceProperties(OperatingMode operatingMode, XElement operatingModeElement)
    {
        foreach (XElement referencePropertyOfMode in operatingModeElement.Elements())
        {
            string referenceName = referencePropertyOfMode.Attribute("Ref").Value;
            string value = referencePropertyOfMode.Attribute("Value").Value;
            operatingMode.ReferencePropertyDictonary.Add(referenceName, value);
        }
    }

    /// <summary>
    /// Runs lazily, with one property produced for each Allocation whose Interface is exactly NFC.
    /// That allocation's parent element supplies the property's name, access and format.
    /// </summary>
    private IEnumerable<EcgProperty> ReadProperties(XElement description)
    {
        var nfcAllocations = from nfcAllocation in description.Descendants("Allocation") where (string)nfcAllocation.Attribute("Interface") == "NFC" select nfcAllocation;

        foreach (XElement nfcAllocation in nfcAllocations)
        {
            var parsedProperty = new EcgProperty();

            try
            {
                parsedProperty.Allocation = ReadAllocation(nfcAllocation);

                XElement xvalue = nfcAllocation.Parent;

                parsedProperty.PropertyName = xvalue.Attribute("PgmName").Value;

                // The property is read-only unless AccessType contains a W in either case, so RW
                // and w are both writable.
                parsedProperty.ReadOnly = xvalue.Attribute("AccessType").Value.IndexOf("W", StringComparison.OrdinalIgnoreCase) < 0;
                // A missing PermW gives permission index 0.
                parsedProperty.PermissionIndex = (int)GetAttributeOrDefault(xvalue, "PermW", 0);

                parsedProperty.Value = ReadFormat(xvalue.Element("Format"));

            }
            catch (Exception ex)
            {
                // Any failure while reading one property is logged and only that property is
                // dropped, so an unknown format, a missing PgmName or a bad number never stops
                // Deserialize.
                Logger.Error("ReadProperties: Failed to deserialize property", ex);
                continue;
            }

            yield return parsedProperty;
        }
    }

    /// <summary>
    /// Only the first child of Format decides the value type. A missing Format element, or one with
    /// no children, throws and is caught in ReadProperties.
    /// </summary>
    private PropertyValue ReadFormat(XElement format)
    {
        XElement valueElement = format.Elements().First();

        if (valueElement.Name == "Scale")
            return ReadScaleProperty(valueElement);


        if (valueElement.Name == "EnumValues" | valueElement.Name == "Enum")
            return ReadEnumValuesProperty(valueElement);


        if (valueElement.Name == "ExpValues")
            return ReadExpValuesProperty(valueElement);


        if (valueElement.Name == "HexBytes")
            return ReadHexValuesProperty(valueElement);


        // Any other format name throws, and the property is skipped by ReadProperties.
        throw new NotImplementedException(String.Format("Implement {0} format type here", valueElement.Name));
    }

    private PropertyValue ReadHexValuesProperty(XElement valueElement)
    {
        // The hex text is kept as a string: SetValue is used when present, otherwise Default,
        // otherwise an empty string.
        string defaultData = GetAttributeOrDefault(valueElement, "Default", "");
        return new HexArrayPropertyValue(GetAttributeOrDefault(valueElement, "SetValue", defaultData));
    }

    /// <summary>
    /// Off falls back to Min and SetValue falls back to Default. Offset, Min, Max and Default use
    /// the integer parser, while Multiplier accepts a decimal such as 0.1.
    /// </summary>
    private ScalePropertyValue ReadScaleProperty(XElement valueElement)
    {
        long min = GetAttributeOrDefault(valueElement, "Min", 0);
        long defaultData = GetAttributeOrDefault(valueElement, "Default", 0);

        return new ScalePropertyValue(
            GetAttributeOrDefault(valueElement, "Offset", 0),
            GetAttributeOrDefault(valueElement, "Multiplier", 1d),
            GetAttributeOrDefault(valueElement, "Exponent", 0),
            min,
            GetAttributeOrDefault(valueElement, "Max", 0),
            GetAttributeOrDefault(valueElement, "Off", min), defaultData, GetAttributeOrDefault(valueElement, "SetValue", defaultData));
    }

    private EnumPropertyValue ReadEnumValuesProperty(XElement valueElement)
    {
        // The long values are cast to int without a check, so values outside the int range wrap
        // around.
        int min = (int)GetAttributeOrDefault(valueElement, "Min", 0);
        long defaultData = GetAttributeOrDefault(valueElement, "Default", 0);
        return new EnumPropertyValue(
            (int)GetAttributeOrDefault(valueElement, "SetValue", defaultData),
            min,
           (int)GetAttributeOrDefault(valueElement, "Max", 0),
           (int)defaultData);
    }

    private ExpPropertyValue ReadExpValuesProperty(XElement valueElement)
    {
        // StartIndex is the key of the first listed value, so it also decides the keys that
        // ReadExpValues assigns.
        int startIndex = (int)GetAttributeOrDefault(valueElement, "StartIndex", 0);
        int min = (int)GetAttributeOrDefault(valueElement, "Min", 0);
        long defaultData = GetAttributeOrDefault(valueElement, "Default", 0);

        return new ExpPropertyValue(startIndex,
           min,
           (int)GetAttributeOrDefault(valueElement, "Max", 0),
           (int)defaultData,
           (int)GetAttributeOrDefault(valueElement, "SetValue", defaultData),
           ReadExpValues(startIndex, valueElement));
    }

    /// <summary>
    /// Keys count up from startIndex in child order, for example StartIndex 3 with three children
    /// gives keys 3, 4 and 5. A child without a Value attribute maps to 0.
    /// </summary>
    private Dictionary<int, double> ReadExpValues(int startIndex, XElement valueElement)
    {
        var result = new Dictionary<int, double>(10);
        int i = startIndex;
        foreach (var xElement in valueElement.Elements())
        {
            result.Add(i++,
                GetAttributeOrDefault(xElement, "Value", 0d));
        }
        return result;
    }

    private Allocation ReadAllocation(XElement nfcAllocation)
    {
        // The byte order is LSB only when NetworkByteOrder is exactly "false". A missing
        // attribute, "False" or any other text selects network order. Each missing address or size
        // part becomes 0.
        var allocation = new Allocation()
        {
            NetworkByteOrder = GetAttributeOrDefault(nfcAllocation, "NetworkByteOrder", "true") == "false" ? Allocation.ByteOrder.Lsb : Allocation.ByteOrder.Network,
            MemoryBank = GetSubValue(nfcAllocation, "MemAddress", "Bank"),
            ByteOffset = GetSubValue(nfcAllocation, "MemAddress", "Byte"),
            BitOffset = GetSubValue(nfcAllocation, "MemAddress", "Bit"),

            ByteCount = GetSubValue(nfcAllocation, "Size", "ByteCount"),
            BitCount = GetSubValue(nfcAllocation, "Size", "BitCount"),
        };

        return allocation;
    }


    private string GetAttributeOrDefault(XElement element, string attributeName, string defaultValue)
    {
        var attribute = element.Attribute(attributeName);
        if (attribute == null)
            return defaultValue;

        return attribute.Value;
    }

    /// <summary>
    /// Hex needs a 0x prefix, so "0x10" is 16 while "10" is ten. Decimal text that does not fit in
    /// a long is parsed as a ulong and reinterpreted, so 18446744073709551615 becomes -1. Anything
    /// else, including an empty attribute, returns 0 rather than the default.
    /// </summary>
    private long GetAttributeOrDefault(XElement element, string attributeName, long defaultValue)
    {
        var attribute = element.Attribute(attributeName);
        if (attribute == null)
            return defaultValue;

        string value = attribute.Value.Trim();

        if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
        {
            return Convert.ToInt64(value, 16);
        }
        else
        {
            if (!long.TryParse(value, out long result))
            {
                if (ulong.TryParse(value, out ulong uresult))
                    result = (long)uresult;
                else
                    result = 0;
            }

            return result;
        }

    }

    private double GetAttributeOrDefault(XElement element, string attributeName, double defaultValue)
    {
        var attribute = element.Attribute(attributeName);
        if (attribute == null)
            return defaultValue;

        // Parsing with the invariant culture means a point is always the decimal separator,
        // whatever the device locale. Text that is not a number throws.
        return Double.Parse(attribute.Value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The default is used only when the sub-element, the attribute or the text is missing or
    /// blank. Other text goes to int.Parse, which accepts decimal only and throws on hex.
    /// </summary>
    private int GetSubValue(XElement element, string subElementName, string attributeName = null, int defaultValue = 0)
    {
        if (attributeName != null)
        {
            string value = element.Element(subElementName)?.Attribute(attributeName)?.Value;

            if (string.IsNullOrWhiteSpace(value))
                return defaultValue;

            return int.Parse(value);
        }

        string strValue = element.Element(subElementName)?.Value;

        if (string.IsNullOrWhiteSpace(strValue))
            return defaultValue;

        return int.Parse(strValue);
    }
}
