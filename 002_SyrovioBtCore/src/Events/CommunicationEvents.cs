using Plugin.BLE.Abstractions.Contracts;
using Prism.Events;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Errors;
using Syrovio.Bt.Core.Messages.Bluetooth;
using Syrovio.Bt.Core.Contracts;

namespace Syrovio.Bt.Core.Events
{
    /// <summary>
    /// Event for application to notify about BLE state change
    /// </summary>
    public class BleStateChangedEvent : PubSubEvent<BluetoothState> { }

    /// <summary>
    /// Event for application to notify about starting BLE scan
    /// </summary>
    public class BleScanStartedEvent : PubSubEvent { }

    /// <summary>
    /// Event for application to notify about finishing BLE scan
    /// </summary>
    public class BleScanEndedEvent : PubSubEvent<ScanningForControllersEndedMessage> { }

    /// <summary>
    /// Event for managers to notify application that there is a new controller found
    /// </summary>
    public class ControllerDiscoveredEvent : PubSubEvent<ControllerDiscoveredMessage> { }

    /// <summary>
    /// Event for managers to notify application that there the AdvData of a existing controller changed
    /// </summary>
    public class ControllerAdvDataUpdateEvent : PubSubEvent<ControllerAdvDataUpdateMessage> { }

    /// <summary>
    /// Event for BleManager to notify application that controller connected
    /// </summary>
    public class ControllerConnectedEvent : PubSubEvent<IDevice> { }

    /// <summary>
    /// Event for BleManager to notify application that controller disconnected
    /// </summary>
    public class ControllerDisconnectedEvent : PubSubEvent<IDevice> { }

    /// <summary>
    /// Event for a BleManager to notify the application about a connection failure
    /// </summary>
    public class ControllerConnectionErrorEvent : PubSubEvent<DeviceAttempts> { }

    /// <summary>
    /// Event for BleManager to notify application that a disconnection from the controller
    /// occurred while connecting, parsing, status rw, etc..
    /// </summary>
    public class ControllerLostEvent : PubSubEvent<IDevice> { }
    #region Debug Events

    public class DirectControllerConnectionMessageEvent : PubSubEvent<DebugMessage> { }

    public class DebugMessage
    {

        public string Message { get; set; }
        public UiCommands Command { get; set; }

        public DebugMessage(string msg, UiCommands cmd = UiCommands.None, int tab = 0)
        {

            Message = msg == "" ? "" : CalcTab(tab) + msg;
            Command = cmd;
        }

        public DebugMessage(string msg)
        {

            Message = msg;
            Command = UiCommands.None;
        }

        public DebugMessage(string msg, int tab)
        {

            Message = CalcTab(tab) + msg;
            Command = UiCommands.None;
        }
        public DebugMessage(string msg, UiCommands cmd)
        {

            Message = msg;
            Command = cmd;
        }

        private string CalcTab(int tab)
        {
            string tabStr = "⁞  ";
            string retVal = "";

            for (int idx = 0; idx < tab; idx++)
            {
                retVal += tabStr;
            }

            return retVal;
        }
        public enum UiCommands
        {
            None,
            Cls,
            BackRow
        }
    }

    #endregion

    public class ConfigurationLoadedEvent : PubSubEvent { }

    /// <summary>
    /// Event to be raised when configuration changes within the controller
    /// </summary>
    /// <remarks>The event consumer is responsible to check for active updates.</remarks>
    public class ConfigurationParameterChangedEvent : PubSubEvent<PcsParameter> { }

    public class ConfigurationParameterSetEvent : PubSubEvent<PcsParameter> { }

    /// <summary>
    ///   Raised when an error occurs in the controller firmware.
    /// </summary>
    public class ControllerErrorOccurredEvent : PubSubEvent<PcsParameter>
    {

    }

    public class ControllerAuthenticationCancelledEvent : PubSubEvent<IBleController>
    {

    }

    public class ErrorAuthenticationtentativesExpiredEvent : PubSubEvent<IBleController>
    {

    }

    public class ErrorDuringConnectionWrongDefaultPasswordEvent : PubSubEvent<IBleController>
    {
    }

    public class ControllerAuthenticationTimeOutEvent : PubSubEvent<IBleController>
    {

    }

    public class ControllerLightLevelChangedEvent : PubSubEvent<Messages.CurrentController.ControllerLightLevelChangedMessage> { }

    public class ControllerLevelsChangedEvent : PubSubEvent<ControllerCommunication.BleParameterHandling.LevelsData>
    {
    }

    public class InputDeviceIdentifyV2Event : PubSubEvent<ControllerCommunication.BleParameterHandling.IdentifyV2data>
    {

    }

    public class SceneCreatedEvent : PubSubEvent<Models.App.Scene> { }

    public class SceneGroupcastCreatedEvent : PubSubEvent<Models.App.SceneGroupcast> { }

    public class SceneCollectionChangedEvent : PubSubEvent { }
    public class SceneChangeIdStartEvent : PubSubEvent<byte> { }
    public class SceneChangeIdEndEvent : PubSubEvent<byte> { }

    public class RaiseDayLightRegulationGroupsPropertyChangedEvent : PubSubEvent { }

    public class FactoryNewStatusChangedEvent : PubSubEvent { }

    public class FirmwareUpdateEvent : PubSubEvent<ControllerCommunication.BleParameters.PcsParameter> { }

    public class IsInNetworkStatusChangedEvent : PubSubEvent { }

    public class LightRegulationStatusChangedEvent : PubSubEvent<PcsParameter> { }

    public class TwPresentStatusChangedEvent : PubSubEvent<PcsParameter> { }

    public class NumberOfLightSensorsChangedEvent : PubSubEvent<PcsParameter> { }

    public class LightSensorPresentChangedEvent : PubSubEvent<PcsParameter> { }

    public class ControllerStatusChangedEvent : PubSubEvent<PcsParameter> { }

    public class HclStatusChangedEvent : PubSubEvent<PcsParameter> { }

    public class TimerStatusChangedEvent : PubSubEvent<PcsParameter> { }

    public class GroupingStateChangedEvent : PubSubEvent<PcsParameter> { }

    public class AddressingRunningChangedEvent : PubSubEvent<PcsParameter> { }

    public class ControllerNameChangedEvent : PubSubEvent { }

    /// <summary>
    ///   Raised when the controller signals change to Presentation mode.
    /// </summary>
    public class PresentationModeChangedEvent : PubSubEvent<Messages.CurrentController.PresentationModeChangedMessage> { }

    /// <summary>
    ///   Raised when the state of an controller changes.
    /// </summary>
    public class GenericControllerConnectionStateEvent : PubSubEvent<Messages.CurrentController.ControllerConnectionStateMessage> { }

    /// <summary>
    ///   Raised when the state of the current controller changes.
    /// </summary>
    public class ActiveControllerConnectionStateEvent : PubSubEvent<Messages.CurrentController.ControllerConnectionStateMessage> { }



    public class ConnectionFailledNoName : PubSubEvent<IDevice> { }

    public class ErrorDuringConnectionEvent : PubSubEvent<IDevice> { }

    public class HclFastPlayStartStopEvent : PubSubEvent<PcsParameter> { }

    /// <summary>
    /// Event indicating that the Ls active sensor changed
    /// </summary>
    public class LsActiveSensorChangeEvent : PubSubEvent { }

    public   class CommandCompletedEvent : PubSubEvent<Messages.Debug.CommandCompletedMessage> { }

    public   class CommandEnqueuedEvent : PubSubEvent<Messages.Debug.CommandEnqueuedMessage> { }

    public   class CommandErrorEvent : PubSubEvent<Messages.Debug.CommandErrorMessage> { }

    public   class CommandStartedEvent : PubSubEvent<Messages.Debug.CommandStartedMessage> { }

    public   class GetParameterCompletedEvent : PubSubEvent<Messages.Debug.GetParameterCompletedMessage> { }

    public class GetParameterErrorEvent : PubSubEvent<Messages.Debug.GetParameterErrorMessage> { }

    #region x) trash
    public class DeviceConfigurationChangedEvent : PubSubEvent<byte>
    { }
    #endregion



    public class ErrorOccurredEvent : PubSubEvent<ErrorIndex> { }
    public class ErrorRemovedEvent : PubSubEvent<ErrorIndex> { }
}
