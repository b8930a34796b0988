/*
 * Holds one controller property as raw bytes and converts it to and from typed values. The
 * constructor stores metadata and handler and pushes the initial value through SetValue, which
 * picks an encoder by the value's runtime type; GetValue<TValue> picks a decoder by the requested
 * type. Data is the state they share: the typed setters replace the array, GetValue for byte[] and
 * the implicit conversion hand out that same array, and ResetValues zeroes it in place. Reads and
 * writes over the link go to the handler.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Utils;
#pragma warning disable SA1402 // File may only contain a single class

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters
{
    public abstract class PcsParameter
    {
        protected PcsParameter(ParameterMetaData parameterMetaData, IPcsParameterHandler parameterHandler, object value, bool withoutResponse = false)
        {
            ParameterMetaData = parameterMetaData;
            ParameterHandler = parameterHandler;
            IsUpdated = false;
            WithoutResponse = withoutResponse;
            // SetValue is virtual, so a derived override runs here before the derived
            // constructor's body; a null value leaves Data as the empty array from its
            // initializer, which every getter treats as no data.
            SetValue(value);
        }

        /// <summary>
        /// Metadata and the flags below are left out of Json.NET serialization; Data is public and
        /// not ignored, so it is what a saved parameter keeps, as a base64 string.
        /// </summary>
        [JsonIgnore]
        public ParameterMetaData ParameterMetaData { get; }

        protected IPcsParameterHandler ParameterHandler { get; }

        /// <summary>
        /// Null or empty Data makes each getter return its fallback instead of reading bytes.
        /// </summary>
        private bool HasData => Data != null && Data.Length > 0;

        /// <summary>
        /// The raw bytes; the typed setters replace the array, while ResetValues and the
        /// byte-writing properties of derived classes change it in place.
        /// </summary>
        public byte[] Data { get; set; } = new byte[0];

        [JsonIgnore]
        public bool IsUpdated { get; set; }

        [JsonIgnore]
        public bool WithoutResponse { get; set; }

        #region Getter/Setter

        private bool GetBool()
        {
            // Only a first byte of exactly 1 is true, whereas GetBoolArray takes any non-zero byte
            // as true; Data 02 00 00 00 reads false here.
            return HasData && Data[0] == 1;
        }

        private void SetBool(bool value)
        {
            // a sent bool to the controller must be 4 bytes long,
            // e.g. bool false = 00 00 00 00; bool true = 01 00 00 00
            Data = new byte[] { value ? (byte)1 : (byte)0, 0, 0, 0 };
        }

        private void SetBoolArray(bool[] value)
        {
            // One byte per element with no padding, unlike SetBool: {true, false} becomes 01 00.
            Data = new byte[value.Length];
            for (int i = 0; i < value.Length; i++)
            {
                Data[i] = value[i] ? (byte)1 : (byte)0;
            }
        }

        private bool[] GetBoolArray()
        {
            if (!HasData)
            {
                // Empty Data gives one false entry, not an empty array.
                return new bool[1];
            }

            var values = new bool[Data.Length];
            for (int i = 0; i < Data.Length; i++)
            {
                values[i] = Data[i] != 0;
            }

            return values;
        }

        private int GetInt()
        {
            // ToInt32 needs four bytes from index 0, so Data of one to three bytes throws
            // ArgumentException; with BitConverter on a little-endian machine 01 00 00 00 reads 1.
            return HasData ? BitConverter.ToInt32(Data, 0) : 0;
        }

        private uint GetUint()
        {
            return HasData ? BitConverter.ToUInt32(Data, 0) : 0;
        }

        private ushort GetUShort()
        {
            return HasData ? BitConverter.ToUInt16(Data, 0) : (ushort)0;
        }

        private void SetInt(int value)
        {
            Data = BitConverter.GetBytes(value);
        }

        private void SetUint(uint value)
        {
            Data = BitConverter.GetBytes(value);
        }

        private void SetUShort(ushort value)
        {
            Data = BitConverter.GetBytes(value);
        }

        private StatesAfterFailure GetPowerOnState()
        {
            // Reads only the first byte, while the setter writes four; empty Data means On.
            return HasData ? (StatesAfterFailure)Data[0] : StatesAfterFailure.On;
        }

        private void SetPowerOnState(StatesAfterFailure value)
        {
            Data = new byte[] { (byte)value, 0, 0, 0 };
        }

        private string GetString()
        {
            return HasData ? Data.BytesToString() : string.Empty;
        }

        private void SetString(string value)
        {
            Data = value.StringToBytes();
        }

        private byte GetByte()
        {
            // Returns the first byte whatever the length of Data.
            return HasData ? Data[0] : (byte)0;
        }

        private void SetByte(byte value)
        {
            Data = new byte[] { value };
        }

        private DaliLevel GetDaliLevel()
        {
            // Empty Data is passed on as DALI value 0 rather than treated as missing.
            return DaliLevel.FromDaliValue(HasData ? Data[0] : (byte)0);
        }

        private LightRegulationState GetLightRegulationState()
        {
            // The enum getters from here on decode through GetInt, so like GetInt they need at
            // least four bytes; empty Data gives each enum's own fallback.
            return HasData ? (LightRegulationState)GetInt() : LightRegulationState.UnknownState;
        }

        private PirTestModeState GetPirTestModeState()
        {
            return HasData ? (PirTestModeState)GetInt() : PirTestModeState.UnknownState;
        }

        private PushButtonBehaviours GetPushButtonBehaviours()
        {
            return HasData ? (PushButtonBehaviours)GetInt() : PushButtonBehaviours.OnOff;
        }

        private TwDetectionModes GetTwDetectionModes()
        {
            return HasData ? (TwDetectionModes)GetInt() : TwDetectionModes.Automatic;
        }

        private TwPresent GetTwPresent()
        {
            return HasData ? (TwPresent)GetInt() : TwPresent.Not;
        }

        private LightSensorPresent GetLightSensorPresent()
        {
            return HasData ? (LightSensorPresent)GetInt() : LightSensorPresent.Not;
        }

        private GroupingState GetGroupingState()
        {
            return HasData ? (GroupingState)GetInt() : GroupingState.Disabled;
        }

        private AddressingState GetAddressingState()
        {
            return HasData ? (AddressingState)GetInt() : AddressingState.NotRunning;
        }

        private void SetLightRegulationState(LightRegulationState value)
        {
            // The enum setters keep SetBool's four-byte form, the value's low byte then three
            // zeros: a value of 2 is written 02 00 00 00, and only the low byte of a value above
            // 255 is kept.
            Data = new byte[] { (byte)value, 0, 0, 0 };
        }

        private void SetPirTestModeState(PirTestModeState value)
        {
            Data = new byte[] { (byte)value, 0, 0, 0 };
        }

        private void SetPushButtonBehaviours(PushButtonBehaviours value)
        {
            Data = new byte[] { (byte)value, 0, 0, 0 };
        }

        private void SetTwDetectionModes(TwDetectionModes value)
        {
            Data = new byte[] { (byte)value, 0, 0, 0 };
        }

        private void SetTwPresent(TwPresent value)
        {
            Data = new byte[] { (byte)value, 0, 0, 0 };
        }

        private void SetLightSensorPresent(LightSensorPresent value)
        {
            Data = new byte[] { (byte)value, 0, 0, 0 };
        }

        private void SetDaliLevel(DaliLevel value)
        {
            // A DALI level is one byte, unlike the four-byte enum forms.
            Data = new[] { value.DaliValue };
        }

        private void SetGroupingState(GroupingState value)
        {
            Data = new byte[] { (byte)value, 0, 0, 0 };
        }

        private void SetAddressingState(AddressingState value)
        {
            Data = new byte[] { (byte)value, 0, 0, 0 };
        }

        private SwarmCommands GetSwarmCommand()
        {
            // Swarm commands are one byte both ways; empty Data means Unknown.
            return HasData ? (SwarmCommands)Data[0] : SwarmCommands.Unknown;
        }

        private void SetSwarmCommandArray(SwarmCommands cmd)
        {
            var value = cmd;
            Data = new[] { (byte)value };
        }

        #endregion

        public override int GetHashCode()
        {
            // Data's hash is the array's reference hash, so the result changes when Data is
            // replaced but not when its bytes change in place.
            return (ParameterMetaData.PropertyId.GetHashCode() * 397) ^ Data.GetHashCode();
        }

        public override string ToString()
        {
            return ParameterMetaData.ToString();
        }

        public Task<bool> GetAsync()
        {
            // Never forces a read, the same as LoadAsync(false).
            return ParameterHandler.GetAsync(this, false);
        }

        /// <summary>
        /// Reads the parameter from the controller; <paramref name="forceUpdate"/> reads it again when it has been read already.
        /// </summary>
        public Task<bool> LoadAsync(bool forceUpdate)
        {
            return ParameterHandler.GetAsync(this, forceUpdate);
        }

        public virtual Task<bool> SetAsync(CancellationToken cancellationToken = default)
        {
            // The handler must also implement ICharacteristicHandler<PcsParameter>; otherwise the
            // cast throws InvalidCastException.
            return ((ICharacteristicHandler<PcsParameter>)ParameterHandler).SetAsync(this, cancellationToken);
        }

        protected TValue GetValue<TValue>()
        {
            // Unboxes the result, so TValue must be exactly the type that GetValue(Type) returns
            // for it.
            return (TValue)GetValue(typeof(TValue));
        }

        protected virtual object GetValue(Type type)
        {
            // Types are compared for exact equality, so the order of the checks does not change
            // the result; a type not listed, such as long or a nullable enum, reaches the throw at
            // the end.
            if (type == typeof(DaliLevel))
            {
                return GetDaliLevel();
            }
            if (type == typeof(bool))
            {
                return GetBool();
            }
            if (type == typeof(ushort))
            {
                return GetUShort();
            }
            if (type == typeof(int))
            {
                return GetInt();
            }
            if (type == typeof(uint))
            {
                return GetUint();
            }
            if (type == typeof(StatesAfterFailure))
            {
                return GetPowerOnState();
            }
            if (type == typeof(LightRegulationState))
            {
                return GetLightRegulationState();
            }
            if (type == typeof(PirTestModeState))
            {
                return GetPirTestModeState();
            }
            if (type == typeof(PushButtonBehaviours))
            {
                return GetPushButtonBehaviours();
            }
            if (type == typeof(TwDetectionModes))
            {
                return GetTwDetectionModes();
            }
            if (type == typeof(TwPresent))
            {
                return GetTwPresent();
            }
            if (type == typeof(LightSensorPresent))
            {
                return GetLightSensorPresent();
            }
            if (type == typeof(string))
            {
                return GetString();
            }

            if (type == typeof(byte))
            {
                return GetByte();
            }
            if (type == typeof(byte[]))
            {
                // Returns Data itself, not a copy, so a caller changing the array changes the
                // parameter.
                return Data;
            }
            if (type == typeof(bool[]))
            {
                return GetBoolArray();
            }
            if (type == typeof(GroupingState))
            {
                return GetGroupingState();
            }
            if (type == typeof(AddressingState))
            {
                return GetAddressingState();
            }
            if (type == typeof(SwarmCommands))
            {
                return GetSwarmCommand();
            }

            throw new InvalidCastException("Cannot cast parameter to " + type.Name + ". Not implemented.");
        }

        public void ResetValues()
        {
            // Zeroes in place and keeps the length, so holders of the same array (from GetValue or
            // the implicit conversion) see the zeros too.
            for (int i = 0; i < Data.Length; i++)
            {
                Data[i] = 0;
            }
        }

        protected virtual void SetValue(object value)
        {
            // The value arrives boxed, so each case matches only its exact runtime type: a byte
            // goes to SetByte, never SetInt, and an enum only to its own case.
            switch (value)
            {
                case DaliLevel val:
                    SetDaliLevel(val);
                    break;
                case bool val:
                    SetBool(val);
                    break;
                case int val:
                    SetInt(val);
                    break;
                case uint val:
                    SetUint(val);
                    break;
                case ushort val:
                    SetUShort(val);
                    break;
                case StatesAfterFailure val:
                    SetPowerOnState(val);
                    break;
                case LightRegulationState val:
                    SetLightRegulationState(val);
                    break;
                case PirTestModeState val:
                    SetPirTestModeState(val);
                    break;
                case PushButtonBehaviours val:
                    SetPushButtonBehaviours(val);
                    break;
                case TwDetectionModes val:
                    SetTwDetectionModes(val);
                    break;
                case TwPresent val:
                    SetTwPresent(val);
                    break;
                case LightSensorPresent val:
                    SetLightSensorPresent(val);
                    break;
                case string val:
                    SetString(val);
                    break;
                case byte val:
                    SetByte(val);
                    break;
                case byte[] val:
                    // Stores the caller's array without copying; later changes to it show in Data.
                    Data = val;
                    break;
                case bool[] val:
                    SetBoolArray(val);
                    break;
                case GroupingState val:
                    SetGroupingState(val);
                    break;
                case AddressingState val:
                    SetAddressingState(val);
                    break;
                case SwarmCommands val:
                    SetSwarmCommandArray(val);
                    break;
                // Null is ignored, leaving Data as it was.
                case null:
                    break;
                default:
                    // Any other type, such as long or short, throws with that type's name.
                    throw new InvalidCastException("Type '" + value.GetType().Name + "' not supported for PcsParameter");
            }
        }

        public static implicit operator byte[] (PcsParameter o)
        {
            // Hands out Data by reference; a null parameter throws NullReferenceException.
            return o.Data;
        }
    }
}
