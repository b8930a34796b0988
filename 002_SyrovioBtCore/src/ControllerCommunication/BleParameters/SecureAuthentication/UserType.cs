namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.SecureAuthentication
{
    /// <summary>
    /// The different user types the controller accepts when a challenge is requested
    /// </summary>
    public enum UserType
    {
        Admin = 1,
        User = 2
    }

}
