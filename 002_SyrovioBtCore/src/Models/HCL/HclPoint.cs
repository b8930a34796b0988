/*
 * Represents one curve point with a time in minutes, a light level and a color temperature, and
 * its five-byte little-endian encoding. A new point starts invalid, with every byte 0xFF.
 * IsValidPoint is false while TimeInMinutes is 0xFFFF. LoadFromDataArray overwrites all three
 * fields, but only from exactly five bytes.
 */
using System;
using System.Runtime.Serialization;

namespace Syrovio.Bt.Core.Models.HCL
{
    [DataContract(Name = "HclPoint", Namespace = "http://schemas.syrovio.example/2017/03/LUXeye")]
    public class HclPoint
    {
        /// <summary>
        /// Five 0xFF bytes decode to time 0xFFFF, the value IsValidPoint treats as invalid.
        /// </summary>
        public static byte[] InvalidPointData = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };

        [DataMember]
        public ushort TimeInMinutes { get; set; }


        [DataMember]
        public byte LightLevel { get; set; }


        [DataMember]
        public ushort ColorTemperature { get; set; }


        public TimeSpan TimeInTimeSpan
        {
            // Converts minutes to a TimeSpan; for example, 900 becomes 15:00:00.
            get => new TimeSpan(0, 0, this.TimeInMinutes, 0);
            // Fractional minutes are truncated, so 15:00:30 is stored as 900.
            set => this.TimeInMinutes = (ushort)value.TotalMinutes;
        }


        public bool IsValidPoint => TimeInMinutes != 0xFFFF;

        public HclPoint()
        {
            LoadInvalidPoint();
        }

        public byte[] ToBytesArray()
        {
            // Low byte first: time 900 (0x0384) is written as 0x84 then 0x03, and temperature
            // follows after the level byte in the same order.
            byte[] result =
            {
                (byte) (TimeInMinutes & 0xFF),
                (byte) (TimeInMinutes >> 8),
                LightLevel,
                (byte) (ColorTemperature & 0xFF),
                (byte)(ColorTemperature >> 8)
            };
            return result;
        }


        public void LoadFromDataArray(byte[] rawData)
        {
            // Any other length is ignored and leaves the point as it was.
            if (rawData.Length == 5)
            {
                this.TimeInMinutes = (ushort)(rawData[0] + (rawData[1] << 8));
                this.LightLevel = rawData[2];
                this.ColorTemperature = (ushort)(rawData[3] + (rawData[4] << 8));
            }
        }


        public void LoadInvalidPoint()
        {
            LoadFromDataArray(InvalidPointData);
        }

        public override bool Equals(object obj)
        {
            var val = obj as HclPoint;
            if (val == null) return false;
            if (this.TimeInMinutes != val.TimeInMinutes) return false;
            if (this.ColorTemperature != val.ColorTemperature) return false;
            if (this.LightLevel != val.LightLevel) return false;
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
