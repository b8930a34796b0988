using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Utils;
using System;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Scenes
{
    public class ScenesMetadataParameter : PcsParameter<byte[]>
    {
        public enum ScenesParameterIndexes
        {
            PresenceFlags = 0,//global int
            Version = 4 //global int
        }

        public ScenesMetadataParameter(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.Scenes,
                    30,
                    PropertyType.Medium,
                    nameof(ScenesMetadataParameter)), parameterHandler, new byte[6])
        {
            //nothing extra to add
        }

        /// <summary>
        /// Set Scene state. Do not write in the Controller.
        /// </summary>
        public void SetSceneState(int scene, bool isPresent)
        {
            if (scene < 24)//max id + 1
            {
                int index = (int)ScenesParameterIndexes.PresenceFlags + (scene / 8);
                Data[index] = isPresent ? BitUtils.SetBit(Data[index], (byte)(scene % 8)) : BitUtils.ResetBit(Data[index], (byte)(scene % 8));
            }
            else
            {
                throw new IndexOutOfRangeException($"{nameof(IsScenePresent)} has wrong parameter");
            }
        }

        /// <summary>
        /// Check if a scene is present in the controller
        /// </summary>
        /// <param name="scene">Scene number</param>
        /// <returns>do the scene exist</returns>
        public bool IsScenePresent(int scene)
        {
            if (scene < 24)
            {
                return BitUtils.IsBitSet(Data[(int)ScenesParameterIndexes.PresenceFlags + (scene / 8)],
                    (byte)(scene % 8));
            }
            else
            {
                throw new IndexOutOfRangeException($"{nameof(IsScenePresent)} has wrong parameter");
            }
        }

        /// <summary>
        /// Gets or sets the Scenes version
        /// </summary>
        public int Version
        {
            get => BitConverter.ToInt16(Data, (int)ScenesParameterIndexes.Version);
            set
            {
                var bytes = BitConverter.GetBytes(value);
                Data[(int)ScenesParameterIndexes.Version] = bytes[0];
                Data[(int)ScenesParameterIndexes.Version + 1] = bytes[1];
            }
        }
    }
}
