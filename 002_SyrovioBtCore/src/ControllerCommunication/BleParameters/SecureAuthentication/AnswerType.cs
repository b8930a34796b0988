namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.SecureAuthentication
{
    /// <summary>
    /// The different answer types the controller uses to answer to a challenge request
    /// </summary>
    public enum AnswerType
    {
        Authenticated = 0,
        WaitingDefaultPassword = 1,
        WaitingCustomPassword = 2,
        ControllerLocked = 3,
        ChallengeRequestedForInvalidUser = 4,
        ChallengeForAdminButNoPasswordSet = 5,
    }
}
