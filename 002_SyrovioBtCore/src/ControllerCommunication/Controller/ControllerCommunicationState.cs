namespace Syrovio.Bt.Core.ControllerCommunication.Controller
{
    /// <summary>
    /// If controller is busy, all BLE write operations will fail. Therefore, the APP has to check if controller is "ControllerCanAcceptCommands" before any write operation.
    /// 0: controller can accept commands
    /// 1: controller busy
    /// </summary>
    public enum ControllerCommunicationState
    {
        ControllerCanAcceptCommands = 0,
        ControllerBusy = 1
    }
}
