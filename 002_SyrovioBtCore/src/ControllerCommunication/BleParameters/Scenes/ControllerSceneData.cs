using System;
using System.Text;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Scenes
{
    public class ControllerSceneData
    {
        private const int DataLength = 4;

        public byte[] Data { get; } = new byte[DataLength];

        /// <summary>
        /// Constructor to create a ControllerSceneData instance from the data on the controller
        /// </summary>
        /// <param name="data">Byte array to get the scene from</param>
        /// <param name="index">Based on the page layout the byte index</param>
        public ControllerSceneData(byte[] data, int index)
        {
            Index = index;
            int startIndex = Index * Scenes.ControllerSceneData.DataLength;
            Data = new byte[]
            {
                data[startIndex],
                data[startIndex + 1],
                data[startIndex + 2],
                data[startIndex + 3],
            };
        }

        /// <summary>
        /// Constructor for a new scene
        /// </summary>
        /// <param name="lightLevel">The level of light</param>
        /// <param name="colorTemperature">The color temperature</param>
        /// <param name="fadeTime">The fade time</param>
        public ControllerSceneData(int lightLevel, int colorTemperature, int fadeTime = 0)
        {
            this.LightLevel = (byte)lightLevel;
            this.ColorTemperature = colorTemperature;
            this.FadeTime = (byte)fadeTime;
        }

        /// <summary>
        /// Gets or sets the Color temperature in Kelvin
        /// </summary>
        public int ColorTemperature
        {
            get => BitConverter.ToInt16(Data, 0);
            set
            {
                byte[] bytes = BitConverter.GetBytes(value);
                Data[0] = bytes[0];
                Data[1] = bytes[1];
            }
        }

        /// <summary>
        /// Deprecated, use the underlying class ColorTemperature instead.
        /// </summary>
        public int ColorTemperatureKelvin {
            get => ColorTemperature;
            set => ColorTemperature = value;
        }

        /// <summary>
        /// Gets or sets the light level
        /// </summary>
        public byte LightLevel
        {
            get => Data[2];
            set => Data[2] = value;
        }

        /// <summary>
        /// Gets or sets the fade time
        /// </summary>
        public byte FadeTime
        {
            get => Data[3];
            set => Data[3] = value;
        }

        /// <summary>
        /// Resets the underlying data to zero for all the indices
        /// </summary>
        public void ResetValues()
        {
            for (int i = 0; i < Data.Length; i++)
            {
                Data[i] = 0;
            }
        }

        /// <summary>
        /// The index of where the Scene is located on the controller
        /// </summary>
        public int Index { get; }
    }
}
