/*
 * Views one scene as a 4-byte record: bytes 0 and 1 hold the color temperature, byte 2 the light
 * level and byte 3 the fade time. A record is either copied out of a page buffer by slot index or
 * built from values, and page writers copy its Data back.
 */
using System;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Scenes
{
    public class ControllerSceneData
    {
        private const int DataLength = 4;

        public byte[] Data { get; } = new byte[DataLength];

        public ControllerSceneData(byte[] data, int index)
        {
            Index = index;
            // Slot index 2 reads page bytes 8 to 11; they are copied into a new array, so later
            // edits never touch the source page.
            var sceneStart = Index * 4;
            Data = new[]
            {
                data[sceneStart], data[sceneStart + 1], data[sceneStart + 2], data[sceneStart + 3]
            };
        }

        /// <summary>
        /// Index stays 0 here. The byte casts keep only the low 8 bits, so a light level of 300 is
        /// stored as 44.
        /// </summary>
        public ControllerSceneData(int lightLevel, int colorTemperature, int fadeTime)
        {
            LightLevel = (byte)lightLevel;
            ColorTemperature = colorTemperature;
            FadeTime = (byte)fadeTime;
        }

        public int ColorTemperature
        {
            get
            {
                // The value is read as signed 16-bit, so stored values above 32767 come back
                // negative.
                return BitConverter.ToInt16(Data, 0);
            }
            set
            {
                // Only the first two bytes in BitConverter order are kept; on a little-endian
                // platform 4000 (0x0FA0) is stored as A0, 0F.
                var dataTemperature = BitConverter.GetBytes(value);
                Data[0] = dataTemperature[0];
                Data[1] = dataTemperature[1];
            }
        }

        public int ColorTemperatureKelvin
        {
            get
            {
                return ColorTemperature;
            }
            set
            {
                ColorTemperature = value;
            }
        }

        public byte LightLevel
        {
            get
            {
                return Data[2];
            }
            set
            {
                Data[2] = value;
            }
        }

        public byte FadeTime
        {
            get
            {
                return Data[3];
            }
            set
            {
                Data[3] = value;
            }
        }

        public void ResetValues()
        {
            for (int i = 0; i < Data.Length; i++)
            {
                Data[i] = 0;
            }
        }

        public int Index { get; }

    }
}
