/*
 * Exposes a controller's live readings as typed read-only properties over a keyed parameter
 * collection. The constructor registers one parameter per ILiveDataParameterSet member, keyed by
 * that member's name, and each property reads back the parameter under the same key, so a new
 * reading needs both an entry here and a matching getter. Most values come through
 * GetParameterValue, while the real-time clock is turned into a DateTime and ControllerHclState
 * goes through GetComplexParameter.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.LiveData;
using System;

namespace Syrovio.Bt.Core.ControllerCommunication.Controller
{
    public class LiveData : ParameterSet<ILiveDataParameterSet>, ILiveDataParameterSet
    {
        public LiveData(IParameterFactory parameterFactory)
            : base(parameterFactory)
        {
            // Keys are the nameof of the interface members, so renaming an interface member also
            // changes the key the getters look up.
            Parameters.Add(nameof(ILiveDataParameterSet.ActualLightSensorValue), parameterFactory.CreateParameter<int>(LiveDataPropertyIds.ActualLightSensorValue));
            // ControllerErrors, RtcLocalTime and ControllerHclState come from dedicated factory
            // methods instead of the generic CreateParameter.
            Parameters.Add(nameof(ILiveDataParameterSet.ControllerErrors), parameterFactory.CreateControllerErrorsParameter());
            Parameters.Add(nameof(ILiveDataParameterSet.PhysMinLevel), parameterFactory.CreateParameter<byte>(LiveDataPropertyIds.PhysMinLevel));
            // This parameter and PirTestMode are created with UnknownState as their initial value;
            // the other generic parameters get only a property id.
            Parameters.Add(nameof(ILiveDataParameterSet.LightRegulationStatus), parameterFactory.CreateParameter(LiveDataPropertyIds.LightRegulationStatus, LightRegulationState.UnknownState));
            Parameters.Add(nameof(ILiveDataParameterSet.OperationTimer), parameterFactory.CreateParameter<int>(LiveDataPropertyIds.OperationTimer));
            Parameters.Add(nameof(ILiveDataParameterSet.OperationTimerPower), parameterFactory.CreateParameter<int>(LiveDataPropertyIds.OperationTimerPower));
            Parameters.Add(nameof(ILiveDataParameterSet.SensorReferenceValue), parameterFactory.CreateParameter<int>(LiveDataPropertyIds.SensorReferenceValue));
            Parameters.Add(nameof(ILiveDataParameterSet.SensorBackgroundLight), parameterFactory.CreateParameter<int>(LiveDataPropertyIds.SensorBackgroundLight));
            Parameters.Add(nameof(ILiveDataParameterSet.CalculatedRegulationValue), parameterFactory.CreateParameter<int>(LiveDataPropertyIds.CalculatedRegulationValue));
            Parameters.Add(nameof(ILiveDataParameterSet.PirTestMode), parameterFactory.CreateParameter(LiveDataPropertyIds.PirTestMode, PirTestModeState.UnknownState));
            Parameters.Add(nameof(ILiveDataParameterSet.RtcLocalTime), parameterFactory.CreateRtcLocalTimeParameter());
            Parameters.Add(nameof(ILiveDataParameterSet.NumberOfLightSensors), parameterFactory.CreateParameter<int>(LiveDataPropertyIds.NumberOfLightSensors));
            Parameters.Add(nameof(ILiveDataParameterSet.TwPresent), parameterFactory.CreateParameter<TwPresent>(LiveDataPropertyIds.TwPresent));
            Parameters.Add(nameof(ILiveDataParameterSet.LightSensorPresent), parameterFactory.CreateParameter<LightSensorPresent>(LiveDataPropertyIds.LightSensorPresent));
            Parameters.Add(nameof(ILiveDataParameterSet.GroupingState), parameterFactory.CreateParameter<GroupingState>(LiveDataPropertyIds.GroupingState));
            Parameters.Add(nameof(ILiveDataParameterSet.AddressingState), parameterFactory.CreateParameter<AddressingState>(LiveDataPropertyIds.AddressingState));
            Parameters.Add(nameof(ILiveDataParameterSet.ControllerHclState), parameterFactory.CreateControllerHclState());
        }

        public byte ControllerErrors => GetParameterValue(x => x.ControllerErrors);

        public int SensorReferenceValue => GetParameterValue(x => x.SensorReferenceValue);

        public int SensorBackgroundLight => GetParameterValue(x => x.SensorBackgroundLight);

        public int OperationTimer => GetParameterValue(x => x.OperationTimer);

        public int OperationTimerPower => GetParameterValue(x => x.OperationTimerPower);

        public int ActualLightSensorValue => GetParameterValue(x => x.ActualLightSensorValue);

        public byte PhysMinLevel => GetParameterValue(x => x.PhysMinLevel);

        public LightRegulationState LightRegulationStatus => GetParameterValue(x => x.LightRegulationStatus);

        public PirTestModeState PirTestMode => GetParameterValue(x => x.PirTestMode);

        public DateTime RtcLocalTime
        {
            get
            {
                // nameof(RtcLocalTime) here yields the same key string registered in the
                // constructor; the explicit cast throws if the stored parameter is not an
                // RtcLocalTime.
                RtcLocalTime localTime = (RtcLocalTime)GetParameter<byte[]>(nameof(RtcLocalTime));
                // Only the time of day comes from the controller: the date is today's date on the
                // machine running this code, starting at midnight, with hours, minutes and seconds
                // added on. For example, Hours 14, Minutes 5 and Seconds 30 give today at
                // 14:05:30.
                DateTime ret = DateTime.Today;
                ret = ret.AddHours(localTime.Hours);
                ret = ret.AddMinutes(localTime.Minutes);
                ret = ret.AddSeconds(localTime.Seconds);
                return ret;
            }
        }

        public int NumberOfLightSensors => GetParameterValue(x => x.NumberOfLightSensors);

        public GroupingState GroupingState => GetParameterValue(x => x.GroupingState);

        public AddressingState AddressingState => GetParameterValue(x => x.AddressingState);

        public TwPresent TwPresent => GetParameterValue(x => x.TwPresent);
        public LightSensorPresent LightSensorPresent => GetParameterValue(x => x.LightSensorPresent);

        public int CalculatedRegulationValue => GetParameterValue(x => x.CalculatedRegulationValue);

        /// <summary>
        /// Read through GetComplexParameter rather than GetParameterValue, matching the dedicated
        /// factory method used to create it.
        /// </summary>
        public ControllerHclState ControllerHclState => GetComplexParameter(x => x.ControllerHclState);
    }
}
