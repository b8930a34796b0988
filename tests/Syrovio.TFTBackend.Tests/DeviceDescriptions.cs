/*
 * Builds device descriptions as XML text. Value makes one property fragment giving its scale and
 * tag location. Xml wraps the fragments in fixed metadata keyed by Gtin and the given firmware and
 * hardware majors.
 */
namespace Syrovio.TFTBackend.Tests
{
    /// <summary>
    /// Device descriptions in the XML form DeviceDescriptionFileLoader reads.
    /// </summary>
    internal static class DeviceDescriptions
    {
        /// <summary>
        /// The same number goes into the XML and into the tests' selectors, so a stored description
        /// is found by it.
        /// </summary>
        public const long Gtin = 4052899000123;

        /// <summary>
        /// The single permission, value 3, is the one each Value fragment names in PermW. The
        /// fragments are concatenated unchanged into Values, in the given order.
        /// </summary>
        public static string Xml(byte fwMajor, byte hwMajor, params string[] values) => $@"<ECGDescription>
  <MetaData>
    <DeviceTypeName>Test driver</DeviceTypeName>
    <GTIN>{Gtin}</GTIN>
    <FW_Major>{fwMajor}</FW_Major>
    <HW_Major>{hwMajor}</HW_Major>
    <BasicCode>TD 35/220-240/700</BasicCode>
    <DeviceDescription>Test driver 35 W</DeviceDescription>
    <InterfaceType>NFC</InterfaceType>
    <RatedDimmingRange Min=""10"" Max=""100"" />
  </MetaData>
  <Permissions>
    <Permission Value=""3"">Tuning Factor: Level</Permission>
  </Permissions>
  <OperatingModes />
  <Values>{string.Concat(values)}
  </Values>
</ECGDescription>";

        /// <summary>
        /// One property with a Scale format and its place on the tag.
        /// </summary>
        public static string Value(string name, int bank, int byteOffset, int byteCount, int bitOffset = 0, int bitCount = 0,
            long min = 0, long max = 1000, long dflt = 0, bool lsb = false, string access = "RW") => $@"
    <Value PgmName=""{name}"" AccessType=""{access}"" PermW=""3"">
      <Format><Scale Min=""{min}"" Max=""{max}"" Default=""{dflt}"" Multiplier=""1"" Exponent=""0"" /></Format>
      <Allocation Interface=""NFC"" NetworkByteOrder=""{(lsb ? "false" : "true")}"">
        <MemAddress Bank=""{bank}"" Byte=""{byteOffset}"" Bit=""{bitOffset}"" />
        <Size ByteCount=""{byteCount}"" BitCount=""{bitCount}"" />
      </Allocation>
    </Value>";
    }
}
