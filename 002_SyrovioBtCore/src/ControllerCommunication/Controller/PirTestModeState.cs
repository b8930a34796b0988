namespace Syrovio.Bt.Core.ControllerCommunication.Controller
{
    /// <summary>
    /// Test mode state of the presence detector
    /// </summary>
    public enum PirTestModeState
    {
        //Test mode state is unknown
        UnknownState = -1,

        //Not in test mode
        NotInTestMode = 0,

        //Test mode started from the app
        TestModeFromApp = 1,

        //Test mode started from the potentiometer
        TestModeFromPoti = 2,
    }
}
