/*
 * Index names that share values: RfChannel and Result are both 0, and Panid is 1.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
    public enum JoiningNetworkIndexes
    {
        RfChannel = 0,
        Panid = 1,
        Result = 0
    }
}
