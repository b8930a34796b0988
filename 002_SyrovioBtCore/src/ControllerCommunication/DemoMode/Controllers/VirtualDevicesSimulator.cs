/*
 * Holds an in-memory set of simulated field channels for a demo controller and answers
 * push-button, detector and sensor configuration reads and writes against it as packed byte
 * arrays. The constructor stores the controller type and then builds the list once. The list holds
 * integrated channels with DeviceId 0 that depend on that type, four push buttons on device 1, a
 * motion detector and a light sensor on device 2, and four colour-control actuators. The filtered
 * properties and counters are lazy queries over that one list, so changes made through the Set
 * methods or through VirtualDevices appear in every later read. The Get and Set push-button
 * methods share one layout: byte 0 holds the device id and each button takes the four bytes after
 * it, so a Get then a Set with the same array gives back the stored values when each nibble field
 * stays within 0 to 15.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrovio.Bt.Core.Contracts.Devices;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Models.FieldDevice;
using Syrovio.Bt.Core.Utils.MultiPushButton;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers
{
    /// <summary>
    /// Class describing the simulated controller with its devices and configurations.
    /// </summary>
    public class VirtualDevicesSimulator
    {
        /// <summary>
        /// Built once in the constructor and never reassigned; every view property and counter
        /// reads this same list.
        /// </summary>
        private IList<IFieldChannelDevice> _virtualDevices;
        /// <summary>
        /// Read only while the list is being built, to choose which integrated channels are added.
        /// </summary>
        private ControllerTypes _controllerType;

        /// <summary>
        /// Returns the field itself rather than a copy, so adding or removing through it changes
        /// what every filtered view and counter below sees.
        /// </summary>
        public IList<IFieldChannelDevice> VirtualDevices => _virtualDevices;

        /// <summary>
        /// Integrated inputs are the input channels with DeviceId 0. The query is lazy and runs
        /// again on each enumeration, and Cast throws InvalidCastException if an InputDevice entry
        /// is not a FieldInputDeviceChannel.
        /// </summary>
        public IEnumerable<FieldInputDeviceChannel> VirtualIntegratedInputs =>
            _virtualDevices.Where(x => x.DeviceType == FieldDeviceType.InputDevice && x.DeviceId == 0)
                .Cast<FieldInputDeviceChannel>();

        /// <summary>
        /// Every input channel whose DeviceId is not 0; in the list as built that means the four
        /// push buttons of device 1 and the two detector channels of device 2.
        /// </summary>
        public IEnumerable<FieldInputDeviceChannel> VirtualInputDevices =>
            _virtualDevices.Where(x => x.DeviceType == FieldDeviceType.InputDevice && x.DeviceId != 0)
                .Cast<FieldInputDeviceChannel>();

        /// <summary>
        /// Selects by the DeviceType field, whereas ActuatorCounter tests the runtime type; in the
        /// list as built both give the same four colour-control channels.
        /// </summary>
        public IEnumerable<FieldActuatorDeviceChannel> VirtualActuatorDevices =>
            _virtualDevices.Where(x => x.DeviceType == FieldDeviceType.Actuator).Cast<FieldActuatorDeviceChannel>();

        /// <summary>
        /// True when at least one actuator reports TunnableWhite in CommandTypeSupported; the
        /// actuators built here do not set that property, so the result rests on the value each
        /// FieldActuatorDeviceChannel starts with.
        /// </summary>
        public bool HasTwActuator => ActuatorTypeCounter(CommandsType.TunnableWhite) > 0;

        /// <summary>
        /// InputCounter skips DeviceId 0, so the integrated light sensor at address 130 does not
        /// count here; the device 2 sensor at address 30 makes this true for the list as built.
        /// </summary>
        public bool HasLightSensor => InputCounter(InputChannelType.LightSensor) > 0;

        /// <summary>
        /// The field assignment has to come first: building the list calls
        /// AddIntegratedInputChannelHardCoded, which switches on _controllerType, and with the
        /// order swapped it would see the field's default value.
        /// </summary>
        public VirtualDevicesSimulator(ControllerTypes controllerType)
        {
            _controllerType = controllerType;
            _virtualDevices = VirtualDevicesList();
        }

        /// <summary>
        /// Adds the channels in a fixed order: integrated channels, then device 1's buttons, device
        /// 2's detectors and the actuators. The Get and Set push-button methods index buttons in
        /// this order, so reordering the additions changes which byte group maps to which button.
        /// </summary>
        private IList<IFieldChannelDevice> VirtualDevicesList()
        {
            IList<IFieldChannelDevice> list = new List<IFieldChannelDevice>();

            // Adds three channels, two channels or none, depending on the controller type; types
            // not named in its switch get no integrated channels.
            AddIntegratedInputChannelHardCoded(list);

            // PB Ch3 m8 HardCoded Extra Scene
            var dId = 1;
            // Button addresses are add + bank * 5 with add fixed at 0, so as bank steps from 0 to
            // 3 the four buttons sit at 0, 5, 10 and 15.
            byte add = 0;
            byte bank = 0;
            // Each button carries Name, Position, CmdSp, CmdLp, CmdDp and TargetGroups, and the
            // Get and Set methods expect all of them: a missing entry makes FirstOrDefault return
            // null and the Value access throws.
            list.Add(new FieldInputDeviceChannel
            {
                ControllerId = 0,
                DeviceId = dId,
                DeviceType = FieldDeviceType.InputDevice,
                Address = (byte)(add + bank * 5),
                ChannelType = InputChannelType.ButtonSwitchInput,
                ConfigurationsList = new List<ChannelConfiguration>()
                {
                    new ChannelConfiguration()
                    {
                        // Name values run 65, 66, 67 and 68 across the four buttons of device 1.
                        Parameter = ConfigurationParameters.Name,
                        Value = 65
                    },
                    new ChannelConfiguration()
                    {
                        Parameter = ConfigurationParameters.Position,
                        Value = 1
                    },
                    new ChannelConfiguration()
                    {
                        Parameter = ConfigurationParameters.CmdSp,
                        Value = 3
                    },
                    new ChannelConfiguration()
                    {
                        Parameter = ConfigurationParameters.CmdLp,
                        Value = 6
                    },
                    new ChannelConfiguration()
                    {
                        Parameter = ConfigurationParameters.CmdDp,
                        Value = 10
                    },
                    new ChannelConfiguration()
                    {
                        Parameter = ConfigurationParameters.TargetGroups,
                        Value = 15
                    },
                }
            });

            // Position values across the four buttons are 1, 2, 4 and 8, one bit each in the upper
            // nibble once packed; this first button's packed byte is 15 + (1 << 4) = 31.
            bank += 1;
            list.Add(new FieldInputDeviceChannel
            {
                ControllerId = 0,
                DeviceId = dId,
                DeviceType = FieldDeviceType.InputDevice,
                Address = (byte)(add + bank * 5),
                ChannelType = InputChannelType.ButtonSwitchInput,
                ConfigurationsList = new List<ChannelConfiguration>()
                {
                    new ChannelConfiguration()
                    {
                        // This second button packs as CmdSp 19, CmdLp 9, CmdDp 0 and 15 + (2 << 4)
                        // = 47.
                        Parameter = ConfigurationParameters.Name,
                        Value = 66
                    },
                    new ChannelConfiguration()
                    {
                        Parameter = ConfigurationParameters.Position,
                        Value = 2
                    },
                    new ChannelConfiguration()
                    {
                        Parameter = ConfigurationParameters.CmdSp,
                        Value = 19
                    },
                    new ChannelConfiguration()
                    {
                        Parameter = ConfigurationParameters.CmdLp,
                        Value = 9
                    },
                    new ChannelConfiguration()
                    {
                        Parameter = ConfigurationParameters.CmdDp,
                        Value = 00
                    },
                    new ChannelConfiguration()
                    {
                        Parameter = ConfigurationParameters.TargetGroups,
                        Value = 15
                    },
                }
            });

            bank += 1;
            list.Add(new FieldInputDeviceChannel
            {
                ControllerId = 0,
                DeviceId = dId,
                DeviceType = FieldDeviceType.InputDevice,
                Address = (byte)(add + bank * 5),
                ChannelType = InputChannelType.ButtonSwitchInput,
                ConfigurationsList = new List<ChannelConfiguration>()
                {
                    new ChannelConfiguration()
                    {
                        // The third and fourth buttons differ only in the index passed with
                        // RecallSceneX to PbcUtils.CmdExtToByte, 0 here and 1 on the fourth, and
                        // both have 0 for the long and double press commands.
                        Parameter = ConfigurationParameters.Name,
                        Value = 67
                    },
                    new ChannelConfiguration()
                    {
                        Parameter = ConfigurationParameters.Position,
                        Value = 4
                    },
                    new ChannelConfiguration()
                    {
                        Parameter = ConfigurationParameters.CmdSp,
                        Value = PbcUtils.CmdExtToByte((PbCommandsSp.RecallSceneX, (byte)0))
                    },
                    new ChannelConfiguration()
                    {
                        Parameter = ConfigurationParameters.CmdLp,
                        Value = 0
                    },
                    new ChannelConfiguration()
                    {
                        Parameter = ConfigurationParameters.CmdDp,
                        Value = 00
                    },
                    new ChannelConfiguration()
                    {
                        Parameter = ConfigurationParameters.TargetGroups,
                        Value = 15
                    },
                }
            });

            bank += 1;
            list.Add(new FieldInputDeviceChannel
            {
                ControllerId = 0,
                DeviceId = dId,
                DeviceType = FieldDeviceType.InputDevice,
                Address = (byte)(add + bank * 5),
                ChannelType = InputChannelType.ButtonSwitchInput,
                ConfigurationsList = new List<ChannelConfiguration>()
                {
                    new ChannelConfiguration()
                    {
                        // Position 8 packs to 15 + (8 << 4) = 143, the largest packed value in
                        // this set, still inside a byte.
                        Parameter = ConfigurationParameters.Name,
                        Value = 68
                    },
                    new ChannelConfiguration()
                    {
                        Parameter = ConfigurationParameters.Position,
                        Value = 8
                    },
                    new ChannelConfiguration()
                    {
                        Parameter = ConfigurationParameters.CmdSp,
                        Value = PbcUtils.CmdExtToByte((PbCommandsSp.RecallSceneX, (byte)1))
                    },
                    new ChannelConfiguration()
                    {
                        Parameter = ConfigurationParameters.CmdLp,
                        Value = 0
                    },
                    new ChannelConfiguration()
                    {
                        Parameter = ConfigurationParameters.CmdDp,
                        Value = 00
                    },
                    new ChannelConfiguration()
                    {
                        Parameter = ConfigurationParameters.TargetGroups,
                        Value = 15
                    },
                }
            });

            // Devices
            dId = 2;
            // Device 2 uses fixed addresses: the motion detector at 25 and the light sensor at add
            // + 5 = 30.
            add = 25;
            list.Add(new FieldInputDeviceChannel
            {
                ControllerId = 0,
                DeviceId = dId,
                DeviceType = FieldDeviceType.InputDevice,
                Address = (byte)(add),
                ChannelType = InputChannelType.MotionDetector,
                ConfigurationsList = new List<ChannelConfiguration>()
                {
                    new ChannelConfiguration()
                    {
                        // Action and TargetGroups are the only parameters on detector channels, so
                        // SetConfigurationPdLs can change only these two for device 2.
                        Parameter = ConfigurationParameters.Action,
                        Value = 3
                    },
                    new ChannelConfiguration()
                    {
                        Parameter = ConfigurationParameters.TargetGroups,
                        Value = 15
                    }
                }
            });
            list.Add(new FieldInputDeviceChannel
            {
                ControllerId = 0,
                DeviceId = dId,
                DeviceType = FieldDeviceType.InputDevice,
                Address = (byte)(add + 5),
                ChannelType = InputChannelType.LightSensor,
                ConfigurationsList = new List<ChannelConfiguration>()
                {
                    new ChannelConfiguration()
                    {
                        Parameter = ConfigurationParameters.Action,
                        Value = 3
                    },
                    new ChannelConfiguration()
                    {
                        Parameter = ConfigurationParameters.TargetGroups,
                        Value = 15
                    }
                }
            });

            // Four actuators whose DeviceId and Address both equal the loop index 0 to 3, all in
            // group 1; DeviceId 0 here does not put one among the integrated inputs, because that
            // view also filters on the InputDevice type.
            for (int i = 0; i < 4; i++)
            {
                list.Add(new FieldActuatorDeviceChannel
                {
                    ControllerId = 0,
                    DeviceId = i,
                    DeviceType = FieldDeviceType.Actuator,
                    Address = (byte)i,
                    ChannelType = ActuatorType.ColourControl,
                    Group = 1,
                });
            }

            return list;
        }

        /// <summary>
        /// Adds the DeviceId 0 channels for the current controller type. The integrated addresses
        /// start at 128, which keeps them apart from the external addresses 0 to 30 used when
        /// building the rest of the list.
        /// </summary>
        private void AddIntegratedInputChannelHardCoded(IList<IFieldChannelDevice> chList)
        {
            switch (_controllerType)
            {
                // These two types get one integrated button at 128 plus a motion detector at 129
                // and a light sensor at 130.
                case ControllerTypes.PbCh3m8:
                case ControllerTypes.PbCh1m4:
                    var intconfList = new List<ChannelConfiguration>
                    {
                        new ChannelConfiguration
                        {
                            // Same values as the first button of device 1, so this integrated
                            // button packs to 3, 6, 10 and 31.
                            Parameter = ConfigurationParameters.Name,
                            Value = 65
                        },
                        new ChannelConfiguration
                        {
                            Parameter = ConfigurationParameters.Position,
                            Value = 1
                        },
                        new ChannelConfiguration
                        {
                            Parameter = ConfigurationParameters.CmdSp,
                            Value = 3
                        },
                        new ChannelConfiguration
                        {
                            Parameter = ConfigurationParameters.CmdLp,
                            Value = 6
                        },
                        new ChannelConfiguration
                        {
                            Parameter = ConfigurationParameters.CmdDp,
                            Value = 10
                        },
                        new ChannelConfiguration
                        {
                            Parameter = ConfigurationParameters.TargetGroups,
                            Value = 15
                        },
                    };

                    // Integrated Push buttons
                    chList.Add(new FieldInputDeviceChannel
                    {
                        ControllerId = 0,
                        DeviceId = 0,
                        DeviceType = FieldDeviceType.InputDevice,
                        Address = 128,
                        ChannelType = InputChannelType.ButtonSwitchInput,
                        ConfigurationsList = intconfList
                    });
                    // With DeviceId 0 this detector and the light sensor below stay outside
                    // VirtualInputDevices, so InputCounter, HasLightSensor and
                    // SetConfigurationPdLs never reach them.
                    chList.Add(new FieldInputDeviceChannel
                    {
                        ControllerId = 0,
                        DeviceId = 0,
                        DeviceType = FieldDeviceType.InputDevice,
                        Address = 129,
                        ChannelType = InputChannelType.MotionDetector,
                        ConfigurationsList = new List<ChannelConfiguration>
                        {
                            new ChannelConfiguration
                            {
                                Parameter = ConfigurationParameters.Action,
                                Value = 3
                            },
                            new ChannelConfiguration
                            {
                                Parameter = ConfigurationParameters.TargetGroups,
                                Value = 15
                            },
                        }
                    });
                    chList.Add(new FieldInputDeviceChannel
                    {
                        ControllerId = 0,
                        DeviceId = 0,
                        DeviceType = FieldDeviceType.InputDevice,
                        Address = 130,
                        ChannelType = InputChannelType.LightSensor,
                        ConfigurationsList = new List<ChannelConfiguration>
                        {
                            new ChannelConfiguration
                            {
                                Parameter = ConfigurationParameters.Action,
                                Value = 3
                            },
                            new ChannelConfiguration
                            {
                                Parameter = ConfigurationParameters.TargetGroups,
                                Value = 15
                            },
                        }
                    });
                    break;

                // These three types get two integrated buttons, at 128 and 129, and no detectors.
                case ControllerTypes.PbCh1m2:
                case ControllerTypes.PbCh1m2s:
                case ControllerTypes.PBCCh3m1:
                    // Reuses the variable declared in the first case, since switch sections share
                    // one scope; each case still builds a new list, so no two channels share a
                    // configuration object.
                    intconfList = new List<ChannelConfiguration>
                    {
                        new ChannelConfiguration
                        {
                            Parameter = ConfigurationParameters.Name,
                            Value = 65
                        },
                        new ChannelConfiguration
                        {
                            Parameter = ConfigurationParameters.Position,
                            Value = 1
                        },
                        new ChannelConfiguration
                        {
                            Parameter = ConfigurationParameters.CmdSp,
                            Value = 3
                        },
                        new ChannelConfiguration
                        {
                            Parameter = ConfigurationParameters.CmdLp,
                            Value = 6
                        },
                        new ChannelConfiguration
                        {
                            Parameter = ConfigurationParameters.CmdDp,
                            Value = 10
                        },
                        new ChannelConfiguration
                        {
                            Parameter = ConfigurationParameters.TargetGroups,
                            Value = 15
                        },
                    };

                    // Same values as the second button of device 1, so it packs to 19, 9, 0 and
                    // 47.
                    var intconfList2 = new List<ChannelConfiguration>
                    {
                        new ChannelConfiguration
                        {
                            Parameter = ConfigurationParameters.Name,
                            Value = 66
                        },
                        new ChannelConfiguration
                        {
                            Parameter = ConfigurationParameters.Position,
                            Value = 2
                        },
                        new ChannelConfiguration
                        {
                            Parameter = ConfigurationParameters.CmdSp,
                            Value = 19
                        },
                        new ChannelConfiguration
                        {
                            Parameter = ConfigurationParameters.CmdLp,
                            Value = 9
                        },
                        new ChannelConfiguration
                        {
                            Parameter = ConfigurationParameters.CmdDp,
                            Value = 0
                        },
                        new ChannelConfiguration
                        {
                            Parameter = ConfigurationParameters.TargetGroups,
                            Value = 15
                        },
                    };

                    // Integrated Push buttons
                    chList.Add(new FieldInputDeviceChannel
                    {
                        ControllerId = 0,
                        DeviceId = 0,
                        DeviceType = FieldDeviceType.InputDevice,
                        Address = 128,
                        ChannelType = InputChannelType.ButtonSwitchInput,
                        ConfigurationsList = intconfList
                    });

                    chList.Add(new FieldInputDeviceChannel
                    {
                        ControllerId = 0,
                        DeviceId = 0,
                        DeviceType = FieldDeviceType.InputDevice,
                        Address = 129,
                        ChannelType = InputChannelType.ButtonSwitchInput,
                        ConfigurationsList = intconfList2
                    });
                    break;
            }
        }

        /// <summary>
        /// Counts input channels of the given type outside the integrated set, so DeviceId 0 is
        /// excluded. For the list as built, ButtonSwitchInput gives 4 and MotionDetector and
        /// LightSensor give 1 each; the cast to byte wraps counts above 255.
        /// </summary>
        public byte InputCounter(InputChannelType inputChannelType)
        {
            return (byte)_virtualDevices.Count(x =>
                x is FieldInputDeviceChannel && ((FieldInputDeviceChannel)x).ChannelType == inputChannelType &&
                ((FieldInputDeviceChannel)x).DeviceId != 0);
        }

        /// <summary>
        /// Tests the runtime type, so it counts every FieldActuatorDeviceChannel whatever its
        /// DeviceType field says; four in the list as built.
        /// </summary>
        public byte ActuatorCounter()
        {
            return (byte)_virtualDevices.Count(x => x is FieldActuatorDeviceChannel);
        }

        /// <summary>
        /// Counts actuator channels whose CommandTypeSupported equals the argument; like the other
        /// counters it wraps above 255 through the byte cast.
        /// </summary>
        public byte ActuatorTypeCounter(CommandsType commandsTypeSupported)
        {
            return (byte)_virtualDevices.Count(x =>
                x is FieldActuatorDeviceChannel && ((FieldActuatorDeviceChannel)x).CommandTypeSupported ==
                commandsTypeSupported);
        }

        /// <summary>
        /// Returns the first entry with the given parameter, so a duplicate later in the list is
        /// ignored; with no entry, FirstOrDefault yields null and the Value access throws
        /// NullReferenceException.
        /// </summary>
        private byte GetParameterValue(FieldInputDeviceChannel dev, ConfigurationParameters param)
        {
            return dev.ConfigurationsList.FirstOrDefault(x => x.Parameter == param).Value;
        }

        /// <summary>
        /// Reads the external device named by configurationData[0] into a new array of the same
        /// length and hands it back through the ref parameter. Button i fills bytes 1 + 4i to 4 +
        /// 4i with CmdSp, CmdLp and CmdDp, then TargetGroups in the low nibble with Position in the
        /// high nibble, so the array needs at least 17 bytes. Returns false and leaves the caller's
        /// array as it was when the device has fewer than four buttons, which includes device id 0.
        /// </summary>
        public bool GetConfigurationPBC(ref byte[] configurationData)
        {
            byte devId = configurationData[0];
            var pushButtons = VirtualInputDevices.Where(x =>
                x.DeviceId == devId && x.ChannelType == InputChannelType.ButtonSwitchInput).ToList();
            // Only the first four buttons in list order are written; any beyond four are ignored.
            if (pushButtons.Count >= 4)
            {
                // Bytes after index 16 stay zero in the new array, since only the id and sixteen
                // button bytes are written.
                byte[] data = new byte[configurationData.Length];
                data[0] = devId;
                int offset = 0;
                for (int i = 0; i < 4; i++)
                {
                    offset = i * 4;
                    data[offset + 1] = GetParameterValue(pushButtons[i], ConfigurationParameters.CmdSp);
                    data[offset + 2] = GetParameterValue(pushButtons[i], ConfigurationParameters.CmdLp);
                    data[offset + 3] = GetParameterValue(pushButtons[i], ConfigurationParameters.CmdDp);
                    // The sum puts TargetGroups in bits 0 to 3 and Position in bits 4 to 7 only
                    // while each stays within 0 to 15; with TargetGroups 15 and Position 4 the
                    // byte is 15 + 64 = 79.
                    data[offset + 4] =
                        (byte)(GetParameterValue(pushButtons[i], ConfigurationParameters.TargetGroups) +
                               (GetParameterValue(pushButtons[i], ConfigurationParameters.Position) << 4));
                }

                // Replaces the caller's reference; the array passed in is not written to.
                configurationData = data;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same layout as GetConfigurationPBC, but over integrated buttons and with one four-byte
        /// group per button found instead of a fixed four. Only devId 0 can match, since every
        /// integrated channel has DeviceId 0; any other id yields an empty list.
        /// </summary>
        public bool GetIntegratedPBConfiguration(ref byte[] configurationData)
        {
            byte devId = configurationData[0];
            var pushButtons = VirtualIntegratedInputs.Where(x =>
                x.DeviceId == devId && x.ChannelType == InputChannelType.ButtonSwitchInput).ToList();
            // ToList does not return null, so this branch is always taken and the method returns
            // true even when no button matched, handing back a zeroed array with only the id byte
            // set.
            if (pushButtons != null)
            {
                // The incoming array must hold 1 + 4 bytes per button: 5 for the one-button types
                // and 9 for the two-button types, or indexing throws IndexOutOfRangeException.
                byte[] data = new byte[configurationData.Length];
                data[0] = devId;
                int offset = 0;
                for (int i = 0; i < pushButtons.Count; i++)
                {
                    offset = i * 4;
                    data[offset + 1] = GetParameterValue(pushButtons[i], ConfigurationParameters.CmdSp);
                    data[offset + 2] = GetParameterValue(pushButtons[i], ConfigurationParameters.CmdLp);
                    data[offset + 3] = GetParameterValue(pushButtons[i], ConfigurationParameters.CmdDp);
                    // For the two-button types the second group ends with 15 + (2 << 4) = 47.
                    data[offset + 4] =
                        (byte)(GetParameterValue(pushButtons[i], ConfigurationParameters.TargetGroups) +
                               (GetParameterValue(pushButtons[i], ConfigurationParameters.Position) << 4));
                }

                configurationData = data;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes packed bytes back into the integrated buttons' configuration entries in place,
        /// using the same per-button layout and size rule as the Get. Position comes from the high
        /// nibble and TargetGroups from the low nibble, so 47 gives Position 2 and TargetGroups 15.
        /// </summary>
        public bool SetIntegratedPBConfiguration(byte[] configurationData)
        {
            byte devId = configurationData[0];
            var pushButtons = VirtualIntegratedInputs.Where(x =>
                x.DeviceId == devId && x.ChannelType == InputChannelType.ButtonSwitchInput).ToList();
            // Always taken, as in the Get; with no matching button nothing is written and the
            // method still returns true.
            if (pushButtons != null)
            {
                int offset = 0;
                for (int i = 0; i < pushButtons.Count; i++)
                {
                    offset = i * 4;
                    SetParameterValue(pushButtons[i], ConfigurationParameters.Position,
                        (byte)(configurationData[offset + 4] >> 4));
                    SetParameterValue(pushButtons[i], ConfigurationParameters.CmdSp, configurationData[offset + 1]);
                    SetParameterValue(pushButtons[i], ConfigurationParameters.CmdLp, configurationData[offset + 2]);
                    SetParameterValue(pushButtons[i], ConfigurationParameters.CmdDp, configurationData[offset + 3]);
                    SetParameterValue(pushButtons[i], ConfigurationParameters.TargetGroups,
                        (byte)(configurationData[offset + 4] & 0x0f));
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Changes the Value of the configuration object held in the channel's list. Assigning to a
        /// member of a method's return value compiles only for a reference type, so later reads see
        /// the change; a missing parameter throws NullReferenceException.
        /// </summary>
        private void SetParameterValue(FieldInputDeviceChannel dev, ConfigurationParameters param, byte value)
        {
            dev.ConfigurationsList.FirstOrDefault(x => x.Parameter == param).Value = value;
        }

        /// <summary>
        /// Writes bytes 1 to 16 back into the first four buttons of an external device, with the
        /// same layout as GetConfigurationPBC. Returns false and changes nothing when the device
        /// has fewer than four buttons; in the list as built only device 1 qualifies.
        /// </summary>
        public bool SetConfigurationPBC(byte[] configurationData)
        {
            byte devId = configurationData[0];
            var pushButtons = VirtualInputDevices.Where(x =>
                x.DeviceId == devId && x.ChannelType == InputChannelType.ButtonSwitchInput).ToList();
            if (pushButtons.Count >= 4)
            {
                int offset = 0;
                for (int i = 0; i < 4; i++)
                {
                    offset = i * 4;
                    // For a packed byte of 143, shifting right by 4 gives Position 8, and masking
                    // with 0x0f below gives TargetGroups 15.
                    SetParameterValue(pushButtons[i], ConfigurationParameters.Position,
                        (byte)(configurationData[offset + 4] >> 4));
                    SetParameterValue(pushButtons[i], ConfigurationParameters.CmdSp, configurationData[offset + 1]);
                    SetParameterValue(pushButtons[i], ConfigurationParameters.CmdLp, configurationData[offset + 2]);
                    SetParameterValue(pushButtons[i], ConfigurationParameters.CmdDp, configurationData[offset + 3]);
                    SetParameterValue(pushButtons[i], ConfigurationParameters.TargetGroups,
                        (byte)(configurationData[offset + 4] & 0x0f));
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets one parameter on the first external input channel matching both device id and
        /// channel type, such as device 2's motion detector or light sensor. Returns false when
        /// none matches, including for devId 0, since VirtualInputDevices leaves out the integrated
        /// set. The parameter must already exist on that channel, which for the detectors built
        /// here means Action or TargetGroups; any other throws NullReferenceException.
        /// </summary>
        public bool SetConfigurationPdLs(byte devId, InputChannelType inpType, ConfigurationParameters parameter,
            byte value)
        {
            var detector =
                VirtualInputDevices.FirstOrDefault(x => x.DeviceId == devId && x.ChannelType == inpType);
            if (detector != null)
            {
                SetParameterValue(detector, parameter, value);
                return true;
            }

            return false;
        }
    }
}
