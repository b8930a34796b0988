/*
 * Names controller grouping and addressing states; Init is 0 and Unknown closes the range at 7.
 */
namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Grouping
{
    public enum ControllerStateMachine
    {
        Init,
        GroupingNotActive,
        WaitAddressing,
        Addressing,
        GroupingActive,
        Discovery,
        WaitReset,
        Unknown
    }
}
