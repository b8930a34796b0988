/*
 * Test mode states with explicit values; -1 marks an unknown state and 0 means no test mode.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.Controller
{
    public enum PirTestModeState
    {
        UnknownState    = -1,
        NotInTestMode   =  0,
        TestModeFromApp =  1,
        TestModeFromPoti =  2
    }
}
