/*
 * Read-only view of a controller's runtime values: sensor readings, regulation state, timers,
 * errors, clock and hardware presence. The constructor registers each parameter under the name of
 * the property that reads it, and every getter resolves its parameter through that name via a
 * lambda. No property has a setter, so values change only when the underlying parameters are read
 * from the controller. RtcTime is the one derived value: it places the controller clock's hours,
 * minutes and seconds on today's local date.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Configuration = Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration;

namespace Syrovio.Xamarin.Core.ControllerCommunication.Controller
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Reviewed.")]
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Reviewed.")]
    public class LiveData : ParameterSet<ILiveDataParameterSet>, ILiveDataParameterSet
    {
        /// <summary>
        /// Keys must equal the property names used in the getters, or GetParameterValue cannot find
        /// them. LightRegulationStatus and PirTestMode start at UnknownState, so an unread value is
        /// distinguishable from a real state.
        /// </summary>
        public LiveData(IParameterFactory parameterFactory) : base(parameterFactory)
        {
            Parameters.Add("ActualLightSensorValue", parameterFactory.CreateParameter<Int32>(LiveDataPropertyIds.ActualLightSensorValue));
            Parameters.Add("ControllerErrors", parameterFactory.CreateControllerErrorsParameter());
            Parameters.Add("PhysMinLevel", parameterFactory.CreateParameter<byte>(LiveDataPropertyIds.PhysMinLevel));
            Parameters.Add("LightRegulationStatus", parameterFactory.CreateParameter<LightRegulationState>(LiveDataPropertyIds.LightRegulationStatus, LightRegulationState.UnknownState));
            Parameters.Add("OperationTimer", parameterFactory.CreateParameter<Int32>(LiveDataPropertyIds.OperationTimer));
            Parameters.Add("OperationTimerPower", parameterFactory.CreateParameter<Int32>(LiveDataPropertyIds.OperationTimerPower));
            Parameters.Add("SensorReferenceValue", parameterFactory.CreateParameter<Int32>(LiveDataPropertyIds.SensorReferenceValue));
            Parameters.Add("SensorBackgroundLight", parameterFactory.CreateParameter<Int32>(LiveDataPropertyIds.SensorBackgroundLight));
            Parameters.Add("CalculatedRegulationValue", parameterFactory.CreateParameter<Int32>(LiveDataPropertyIds.CalculatedRegulationValue));
            Parameters.Add("PirTestMode", parameterFactory.CreateParameter<PirTestModeState>(LiveDataPropertyIds.PirTestMode, PirTestModeState.UnknownState));

            // Built by a dedicated factory method and later fetched by this exact key as a byte[]
            // parameter.
            Parameters.Add("RtcTime", parameterFactory.CreateRtcTimeParameter());
            Parameters.Add("NumberOfLightSensors", parameterFactory.CreateParameter<Int32>(LiveDataPropertyIds.NumberOfLightSensors));
            Parameters.Add("TwPresent", parameterFactory.CreateParameter<TwPresent>(LiveDataPropertyIds.TwPresent));
            Parameters.Add("LightSensorPresent", parameterFactory.CreateParameter<LightSensorPresent>(LiveDataPropertyIds.LightSensorPresent));
        }

        #region properties


        /// <summary>
        /// Comes from the dedicated errors parameter and is exposed as a single byte.
        /// </summary>
        public byte ControllerErrors
        {
            get { return GetParameterValue(x => x.ControllerErrors); }
        }

        public Int32 SensorReferenceValue
        {
            get { return GetParameterValue(x => x.SensorReferenceValue); }
        }

        public Int32 SensorBackgroundLight
        {
            get { return GetParameterValue(x => x.SensorBackgroundLight); }
        }

        public Int32 OperationTimer
        {
            get { return GetParameterValue(x => x.OperationTimer); }
        }

        public Int32 OperationTimerPower
        {
            get { return GetParameterValue(x => x.OperationTimerPower); }
        }

        public Int32 ActualLightSensorValue
        {
            get { return GetParameterValue(x => x.ActualLightSensorValue); }
        }

        public byte PhysMinLevel
        {
            get { return GetParameterValue(x => x.PhysMinLevel); }
        }

        public LightRegulationState LightRegulationStatus
        {
            get { return GetParameterValue(x => x.LightRegulationStatus); }
        }

        public PirTestModeState PirTestMode
        {
            get { return GetParameterValue(x => x.PirTestMode); }
        }

        /// <summary>
        /// Only the time of day comes from the controller; the date is always the device's local
        /// today.
        /// </summary>
        public DateTime RtcTime
        {
            get
            {
                // Example: hours 13, minutes 5, seconds 30 gives today at 13:05:30. Because
                // AddHours carries over, 25 hours would land on tomorrow at 01:00.
                var rtcTime = (Configuration.RtcTime)GetParameter<byte[]>("RtcTime");
                DateTime result = DateTime.Today;
                result = result.AddHours(rtcTime.Hours);
                result = result.AddMinutes(rtcTime.Minutes);
                result = result.AddSeconds(rtcTime.Seconds);
                return result;
            }
        }

        public Int32 NumberOfLightSensors
        {
            get { return GetParameterValue(x => x.NumberOfLightSensors); }
        }

        public TwPresent TwPresent
        {
            get { return GetParameterValue(x => x.TwPresent); }
        }

        public LightSensorPresent LightSensorPresent
        {
            get { return GetParameterValue(x => x.LightSensorPresent); }
        }

        public Int32 CalculatedRegulationValue
        {
            get { return GetParameterValue(x => x.CalculatedRegulationValue); }
        }

        #endregion
    }
}
