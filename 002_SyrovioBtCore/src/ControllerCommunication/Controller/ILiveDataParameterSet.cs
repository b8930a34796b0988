/*
 * Read-only contract for a controller's live readings and states, extending IParameterSet. Every
 * property is get-only, so code holding this interface can read values but cannot write them back
 * through it.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using System;

namespace Syrovio.Bt.Core.ControllerCommunication.Controller
{
    /// <summary>
    /// Live data a controller can provide
    /// </summary>
    public interface ILiveDataParameterSet : IParameterSet
    {
        int ActualLightSensorValue { get; }
        byte ControllerErrors { get; }
        byte PhysMinLevel { get; }
        /// <summary>
        /// Several of these state enums reserve -1 as UnknownState, which sits below every real
        /// state.
        /// </summary>
        LightRegulationState LightRegulationStatus { get; }
        int OperationTimer { get; }
        int OperationTimerPower { get; }
        int SensorReferenceValue { get; }
        int SensorBackgroundLight { get; }
        int CalculatedRegulationValue { get; }
        PirTestModeState PirTestMode { get; }
        DateTime RtcLocalTime { get; }
        int NumberOfLightSensors { get; }
        /// <summary>
        /// TwPresent encodes presence as 1, while LightSensorPresent below encodes presence as 0
        /// and absence as 1, so compare against the named members rather than raw numbers.
        /// </summary>
        TwPresent TwPresent { get; }
        LightSensorPresent LightSensorPresent { get; }
        GroupingState GroupingState { get; }
        AddressingState AddressingState { get; }
        /// <summary>
        /// Fully qualified because the BleParameters.LiveData namespace is not imported in this
        /// file.
        /// </summary>
        Bt.Core.ControllerCommunication.BleParameters.LiveData.ControllerHclState ControllerHclState { get; }
    }
}
