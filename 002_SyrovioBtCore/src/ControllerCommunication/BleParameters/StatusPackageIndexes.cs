/*
 * RemainingBytes spans 0–3 and NextExpectedAddress 4–7, then one flag each at 8 and 9.
 */
namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters
{
    namespace FirmwareUpdate
    {
        public enum StatusPackageIndexes
        {
            RemainingBytes = 0,
            NextExpectedAddress = 4,
            IsSentFileCrcValid = 8,
            IsInvalidAddress = 9,
        }
    }
}
