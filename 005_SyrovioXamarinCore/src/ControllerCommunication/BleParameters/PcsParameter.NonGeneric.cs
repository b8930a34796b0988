/*
 * Holds one controller parameter as a raw byte buffer and converts typed values to and from it.
 * The constructor stores the metadata and handler, then encodes the initial value through
 * SetValue; typed reads go through GetValue, which picks a decoder by the requested type. Integers
 * use BitConverter's machine byte order, and enum-like values are written as one low byte padded
 * to four bytes but read back as a 32-bit int. An empty buffer decodes to a fixed default for each
 * type. GetAsync and SetAsync hand the object itself to the injected handler for transfer.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Syrovio.Xamarin.Core.Common.Utils;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
    /// <summary>
    /// Subclasses can extend the virtual GetValue and SetValue for more types; a type that neither
    /// handles throws InvalidCastException.
    /// </summary>
    public abstract class PcsParameter
    {
        [JsonIgnore]
        public ParameterMetaData ParameterMetaData { get; }

        protected IPcsParameterHandler ParameterHandler { get; }

        /// <summary>
        /// Starts empty, so every getter returns its default until a value arrives; setters replace
        /// the array rather than writing into it.
        /// </summary>
        public byte[] Data { get; set; } = new byte[0];

        /// <summary>
        /// Shared guard for the getters: null or empty Data yields defaults instead of an index or
        /// BitConverter exception.
        /// </summary>
        private bool HasData => Data != null && Data.Length > 0;

        /// <summary>
        /// Set false at construction and not changed elsewhere in this class.
        /// </summary>
        [JsonIgnore]
        public bool IsUpdated { get; set; }

        /// <summary>
        /// A null value leaves Data empty. SetValue is virtual and runs here, so a subclass
        /// override runs before that subclass's own constructor body.
        /// </summary>
        protected PcsParameter(ParameterMetaData parameterMetaData, IPcsParameterHandler parameterHandler, [CanBeNull] object value)
        {
            ParameterMetaData = parameterMetaData;
            ParameterHandler = parameterHandler;
            IsUpdated = false;

            SetValue(value);
        }

        public override string ToString()
        {
            return ParameterMetaData.ToString();
        }

        /// <summary>
        /// Casts the boxed result; for example GetValue&lt;int&gt;() on {42,0,0,0} returns 42 on a
        /// little-endian machine.
        /// </summary>
        protected TValue GetValue<TValue>()
        {
            return (TValue)GetValue(typeof(TValue));
        }

        /// <summary>
        /// Types are checked in sequence and the first match wins; byte[] returns the live buffer
        /// itself.
        /// </summary>
        protected virtual object GetValue(Type type)
        {
            if (type == typeof(DaliLevel))
                return GetDaliLevel();

            if (type == typeof(bool))
                return GetBool();

            if (type == typeof(ushort))
                return GetUShort();

            if (type == typeof(int))
                return GetInt();

            if (type == typeof(StatesAfterFailure))
                return GetPowerOnState();

            if (type == typeof(LightRegulationState))
                return GetLightRegulationState();

            if (type == typeof(PirTestModeState))
                return GetPirTestModeState();

            if  (type ==  typeof (PushButtonBehaviours))
                return GetPushButtonBehaviours();

            if  (type ==  typeof (TwDetectionModes))
                return GetTwDetectionModes();

            if  (type ==  typeof (TwPresent))
                return GetTwPresent();

            if  (type ==  typeof (LightSensorPresent))
                return GetLightSensorPresent();

            if (type == typeof(string))
                return GetString();

            if (type == typeof(byte))
                return GetByte();

            if (type == typeof(byte[]))
                return Data;

            throw new InvalidCastException($"Cannot cast parameter to {type.Name}. Not implemented.");
        }

        /// <summary>
        /// Zeroes in place and keeps the length, so HasData stays true and getters read zeros
        /// rather than their defaults; GetPowerOnState then returns (StatesAfterFailure)0, not On.
        /// </summary>
        public void ResetValues()
        {
            for (var i = 0; i < Data.Length; i++)
                Data[i] = 0;
        }

        /// <summary>
        /// A boxed enum matches only its own enum case. Null is ignored and leaves Data as it was;
        /// any other unlisted type throws.
        /// </summary>
        protected virtual void SetValue(object value)
        {
            switch (value)
            {
                case DaliLevel daliLevel:
                    SetDaliLevel(daliLevel);
                    break;
                case bool boolValue:
                    SetBool(boolValue);
                    break;
                case int intValue:
                    SetInt(intValue);
                    break;
                case ushort ushortValue:
                    SetUShort(ushortValue);
                    break;
                case StatesAfterFailure statesAfterFailure:
                    SetPowerOnState(statesAfterFailure);
                    break;
                case LightRegulationState lightRegulationState:
                    SetLightRegulationState(lightRegulationState);
                    break;
                case PirTestModeState pirTestModeState:
                    SetPirTestModeState(pirTestModeState);
                    break;
                case PushButtonBehaviours pushButtonBehaviours:
                    SetPushButtonBehaviours(pushButtonBehaviours);
                    break;
                case TwDetectionModes twDetectionModes:
                    SetTwDetectionModes(twDetectionModes);
                    break;
                case TwPresent twPresent:
                    SetTwPresent(twPresent);
                    break;
                case LightSensorPresent lightSensorPresent:
                    SetLightSensorPresent(lightSensorPresent);
                    break;
                case string stringValue:
                    SetString(stringValue);
                    break;
                case byte byteValue:
                    SetByte(byteValue);
                    break;
                case byte[] dataValue:
                    // Stores the caller's array itself, so later writes to it, or ResetValues, are
                    // seen by both.
                    Data = dataValue;
                    break;
                case null:
                    break;
                default:
                    throw new InvalidCastException($"Type '{value.GetType().Name}' not supported for PcsParameter");
            }
        }

        /// <summary>
        /// Returns the buffer itself; a null parameter throws NullReferenceException.
        /// </summary>
        public static implicit operator byte[] (PcsParameter o)
        {
            return o.Data;
        }

        private bool GetBool()
        {
            // Only the exact byte 1 counts as true; {2,0,0,0} reads as false.
            return HasData && Data[0] == 1;
        }

        private void SetBool(bool value)
        {
            // Four-byte layout: true gives {1,0,0,0}.
            Data = new [] { value ? (byte)1 : (byte)0, (byte)0, (byte)0, (byte)0 };
        }

        private int GetInt()
        {
            if (!HasData)
                return 0;
            // Needs at least four bytes from index 0; a shorter non-empty buffer, such as one from
            // SetByte, throws ArgumentException.
            return BitConverter.ToInt32(Data, 0);
        }

        private ushort GetUShort()
        {
            if (!HasData)
                return 0;
            // Reads the first two bytes; needs at least two.
            return BitConverter.ToUInt16(Data, 0);
        }

        private void SetInt(int value)
        {
            // Four bytes in the machine's byte order, as BitConverter.IsLittleEndian reports.
            Data = BitConverter.GetBytes(value);
        }

        private void SetUShort(ushort value)
        {
            Data = BitConverter.GetBytes(value);
        }

        private StatesAfterFailure GetPowerOnState()
        {
            if(!HasData)
                return StatesAfterFailure.On;
            // Only the first byte is decoded.
            return (StatesAfterFailure) Data[0];
        }

        private void SetPowerOnState(StatesAfterFailure value)
        {
            // The cast to byte keeps only the low byte, padded with three zeros so four-byte
            // readers can decode it.
            Data = new[] { (byte) value, (byte)0, (byte)0, (byte)0 };
        }

        private string GetString()
        {
            if(!HasData)
                return string.Empty;
            // The conversion rules live in StringUtils.
            return StringUtils.BytesToString(Data);
        }

        private void SetString(string value)
        {
            Data = StringUtils.StringToBytes(value);
        }

        private byte GetByte()
        {
            if (!HasData)
                return 0;
            return Data[0];
        }

        private void SetByte(byte value)
        {
            // A one-byte buffer, unlike the four-byte layouts.
            Data = new[] { value };
        }

        private DaliLevel GetDaliLevel()
        {
            // An empty buffer gives the level for DALI value 0.
            return DaliLevel.FromDaliValue(HasData ? Data[0] : (byte)0);
        }

        private LightRegulationState GetLightRegulationState()
        {
            if (!HasData)
                return LightRegulationState.UnknownState;
            // Read as a four-byte int although the setter writes one byte plus three zeros;
            // {3,0,0,0} gives 3 on a little-endian machine.
            return (LightRegulationState) GetInt();
        }

        private PirTestModeState GetPirTestModeState()
        {
            if (!HasData)
                return PirTestModeState.UnknownState;
            return (PirTestModeState) GetInt();
        }

        private PushButtonBehaviours GetPushButtonBehaviours()
        {
            if (!HasData)
                return PushButtonBehaviours.OnOff;
            return (PushButtonBehaviours) GetInt();
        }

        private TwDetectionModes GetTwDetectionModes()
        {
            if (!HasData)
                return TwDetectionModes.Automatic;
            return (TwDetectionModes) GetInt();
        }

        private TwPresent GetTwPresent()
        {
            if (!HasData)
                return TwPresent.Not;
            return (TwPresent) GetInt();
        }

        private LightSensorPresent GetLightSensorPresent()
        {
            if (!HasData)
                return LightSensorPresent.Not;
            return (LightSensorPresent) GetInt();
        }

        private void SetLightRegulationState(LightRegulationState value)
        {
            // Same one-byte-plus-padding layout as the other enum setters.
            Data = new[] { (byte)value, (byte)0, (byte)0, (byte)0 };
        }

        private void SetPirTestModeState(PirTestModeState value)
        {
            Data = new[] { (byte)value, (byte)0, (byte)0, (byte)0 };
        }

        private void SetPushButtonBehaviours(PushButtonBehaviours value)
        {
            Data = new[] { (byte)value, (byte)0, (byte)0, (byte)0 };
        }

        private void SetTwDetectionModes(TwDetectionModes value)
        {
            Data = new[] { (byte)value, (byte)0, (byte)0, (byte)0 };
        }

        private void SetTwPresent(TwPresent value)
        {
            Data = new[] { (byte)value, (byte)0, (byte)0, (byte)0 };
        }

        private void SetLightSensorPresent(LightSensorPresent value)
        {
            Data = new[] { (byte)value, (byte)0, (byte)0, (byte)0 };
        }

        private void SetDaliLevel(DaliLevel value)
        {
            // A single byte holding the DALI value.
            Data = new[] { value.DaliValue };
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 spreads the property id's hash; unchecked lets the product
                // wrap. Array GetHashCode is reference-based, so replacing Data through any setter
                // changes the hash.
                return (ParameterMetaData.PropertyId.GetHashCode() * 397) ^ (Data.GetHashCode());
            }
        }

        public Task GetAsync()
        {
            // Delegates reading to the handler, passing this parameter itself.
            return ParameterHandler.GetAsync(this, false);
        }

        public virtual Task<bool> SetAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // The handler must also implement ICharacteristicHandler<PcsParameter>, otherwise the
            // cast throws InvalidCastException.
            return ((ICharacteristicHandler<PcsParameter>) ParameterHandler).SetAsync(this, cancellationToken);
        }
    }
}
