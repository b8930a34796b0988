/*
 * Interprets the scenes metadata buffer. Bytes 0 to 2 form a 24-bit presence mask with one bit per
 * scene slot, and bytes 4 and 5 hold a 16-bit version that ControllerScenes compares to detect
 * changes.
 */
using System;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Scenes
{
    public class ScenesMetadataParameter : PcsParameter<byte[]>
    {
        public enum ScenesParameterIndexes
        {
            PresenceFlags = 0,
            Version = 4,
        }

        public ScenesMetadataParameter(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.Scenes,
                (byte)ScenesPropertyIds.ScenesMetadata,
                PropertyType.Medium,
                nameof(ScenesMetadataParameter),
                StopCondition.None,
                DefaultTimeoutInMilliS),
                parameterHandler,
                new byte[PackageSize])
        {
        }
        /// <summary>
        /// Scene n maps to byte n/8, bit n%8, so scene 13 is byte 1, bit 5. Only the local buffer
        /// changes, and slots from 24 up throw.
        /// </summary>
        public void SetSceneState(int scene, bool isPresent)
        {
            if (scene < 24)
            {
                if (isPresent)
                {
                    Data[0 + scene / 8] = BitUtils.SetBit(Data[0 + scene / 8], (byte)(scene % 8));
                }
                else
                {
                    Data[0 + scene / 8] = BitUtils.ResetBit(Data[0 + scene / 8], (byte)(scene % 8));
                }
            }
            else
            {
                throw new IndexOutOfRangeException("IsScenePresent has wrong parameter");
            }
        }

        /// <summary>
        /// Uses the same byte and bit mapping as SetSceneState; a slot of 24 or more throws rather
        /// than returning false.
        /// </summary>
        public bool IsScenePresent(int scene)
        {
            if (scene < 24)
            {
                return BitUtils.IsBitSet(Data[0 + scene / 8], (byte)(scene % 8));
            }
            else
            {
                throw new IndexOutOfRangeException("IsScenePresent has wrong parameter");
            }
        }

        public int Version
        {
            // The getter reads bytes 4 and 5 as signed 16-bit. The setter keeps only the first two
            // bytes of the int in BitConverter order, so larger values are truncated.
            get { return BitConverter.ToInt16(Data, (int)ScenesParameterIndexes.Version); }
            set
            {
                var bytes = BitConverter.GetBytes(value);
                Data[(int)ScenesParameterIndexes.Version] = bytes[0];
                Data[(int)ScenesParameterIndexes.Version + 1] = bytes[1];
            }
        }
    }
}
