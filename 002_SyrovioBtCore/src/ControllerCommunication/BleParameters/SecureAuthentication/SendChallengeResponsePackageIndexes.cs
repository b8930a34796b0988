/*
 * Index positions where Token and UserType share value 0, Nonce is 1, and Hash is 9.
 */
namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.SecureAuthentication
{
    public enum SendChallengeResponsePackageIndexes
    {
        UserType = 0,
        Nonce = 1,
        Token = 0,
        Hash = 9,
    }
}
