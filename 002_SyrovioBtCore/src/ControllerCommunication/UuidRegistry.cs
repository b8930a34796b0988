/*
 * Holds the fixed GUIDs used to find controller GATT services and characteristics, plus a helper
 * that picks the light service GUID from a controller type and a flag for the newer service
 * layout.
 */
using System;

namespace Syrovio.Bt.Core.ControllerCommunication
{
    public static class UuidRegistry
    {
        /// <summary>
        /// Every Dali type shares one GUID and only LuxEyeSwitch differs, so these values cannot
        /// tell Dali variants apart, whereas DeviceUtils.GetControllerType reads the type letter
        /// from the advertised name.
        /// </summary>
        public static class ControllerType
        {
            public static readonly Guid LuxEyeSwitch = new Guid("c13772e0-8925-11e5-98bb-0002a5d5c51b");

            public static readonly Guid LuxEyeDali = new Guid("b9055d80-8925-11e5-be05-0002a5d5c51b");

            public static readonly Guid DaliAcuBt    = new Guid("b9055d80-8925-11e5-be05-0002a5d5c51b");
            public static readonly Guid DaliEcoBt    = new Guid("b9055d80-8925-11e5-be05-0002a5d5c51b");
            public static readonly Guid DaliEcoRtcBt = new Guid("b9055d80-8925-11e5-be05-0002a5d5c51b");
        }

        public static class Gatt
        {
            public static class Service
            {
                /// <summary>
                /// Obtains required service UUID according to new/old vertions of services
                /// </summary>
                public static Guid GetLightServiceUuid(ControllerTypes controllerType, bool isNewServiceCharacteristicsBT)
                {
                    // Example: LuxEyeSwitch gives LightSwitch whatever the flag. DaliEcoBt gives
                    // Light when the flag is true and LightLevel when false. Unknown or any other
                    // value throws ArgumentOutOfRangeException.
                    switch (controllerType)
                    {
                        case ControllerTypes.LuxEyeSwitch:
                            return LightSwitch; 
                        case ControllerTypes.LuxEyeDali:
                        case ControllerTypes.DaliAcuBt:
                        case ControllerTypes.DaliEcoBt:
                        case ControllerTypes.DaliEcoRtcBt:
                             return  isNewServiceCharacteristicsBT ? Light : LightLevel;
                        default:
                        {
                            throw new ArgumentOutOfRangeException( "controllerType--- Unknown SYROVIO BT controller type", controllerType, null);
                        }
                    }
                }

                public static readonly Guid LightSwitch = new Guid("d6b60180-7e4a-11e5-b80d-0002a5d5c51b");

                /// <summary>
                /// Returned for Dali types when the new-layout flag is false. It is a different
                /// GUID from Characteristic.LightLevel despite the shared name.
                /// </summary>
                public static readonly Guid LightLevel = new Guid("0f25fd00-7d7d-11e5-8543-0002a5d5c51b");

                /// <summary>
                /// Also the fixed UUID of the LevelsServiceMock and LightServiceMock demo services,
                /// whatever their controller type.
                /// </summary>
                public static readonly Guid Light = new Guid("bc183193-fceb-4838-904b-e78a6252739a");

                public static readonly Guid DeviceIdentification = new Guid("125e2520-7d9f-11e5-99f9-0002a5d5c51b");

                public static readonly Guid Configuration = new Guid("be5e5100-7e4a-11e5-a47f-0002a5d5c51b");
            }

            /// <summary>
            /// PropertyNotification is the GUID that ConfigurationServiceMock attaches to its plain
            /// CharacteristicMock.
            /// </summary>
            public static class Characteristic
            {
                public static readonly Guid LightCommand = new Guid("3afd53a0-7d7e-11e5-9a46-0002a5d5c51b");

                public static readonly Guid LightLevel = new Guid("710b85c0-7d7e-11e5-b31b-0002a5d5c51b");

                public static readonly Guid LightLevelColourTemp = new Guid("41f520f8-513d-444f-898f-53c97aa00e25"); 

                public static readonly Guid IdentifyDevice = new Guid("406374c0-7d9f-11e5-a597-0002a5d5c51b");

                public static readonly Guid IdentifyDeviceV2 = new Guid("4e76d81b-97ce-424b-8708-0c0f51fd3a1d");

                public static readonly Guid PropertyShort = new Guid("c4297880-7e4a-11e5-8153-0002a5d5c51b");

                public static readonly Guid PropertyMedium = new Guid("c89732e0-7e4a-11e5-bb70-0002a5d5c51b");

                public static readonly Guid PropertyLong = new Guid("cda39e40-7e4a-11e5-9dc6-0002a5d5c51b");

                public static readonly Guid PropertyNotification = new Guid("d23904e0-7e4a-11e5-82d3-0002a5d5c51b");
            }
        }
    }
}
