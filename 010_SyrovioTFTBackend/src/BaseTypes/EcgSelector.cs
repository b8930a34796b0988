using System;

namespace Syrovio.TFTBackend.BaseTypes
{
    /// <summary>
    /// Identifies a driver type: GTIN, firmware major and hardware major version, as read from a tag's identification.
    /// An empty selector (GTIN 0) stands for a failed read.
    /// </summary>
    public class EcgSelector : IEquatable<EcgSelector>
    {
        public EcgSelector()
        {
        }

        public EcgSelector(long gtin, byte fwVersion, byte hwVersion)
        {
            Gtin = gtin;
            FWVersion = fwVersion;
            HWVersion = hwVersion;
        }

        public long Gtin { get; set; }

        public byte FWVersion { get; set; }

        public byte HWVersion { get; set; }

        public bool IsValid => Gtin > 0;

        public bool EqualsWithoutHwVersion(EcgSelector other)
        {
            return other != null && Gtin == other.Gtin && FWVersion == other.FWVersion;
        }

        public bool Equals(EcgSelector other)
        {
            return EqualsWithoutHwVersion(other) && HWVersion == other.HWVersion;
        }

        public override bool Equals(object obj) => Equals(obj as EcgSelector);

        public override int GetHashCode() => HashCode.Combine(Gtin, FWVersion, HWVersion);

        public override string ToString() => $"{Gtin}-{FWVersion}-{HWVersion}";
    }
}
