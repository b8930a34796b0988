/*
 * Index positions whose values repeat: Answer equals UserType at 0, and Nonce equals Token at 1.
 */
namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.SecureAuthentication
{
    public enum GetChallengePackageIndexes
    {
        UserType = 0,
        Answer = 0,
        Token = 1,
        Nonce = 1,
    }
}
