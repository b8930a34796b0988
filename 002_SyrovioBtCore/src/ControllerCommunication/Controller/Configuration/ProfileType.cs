namespace Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration
{
    /// <summary>
    /// All profiles that are supported from the controller
    /// </summary>
    public enum ProfileType
    {
        SingleOffice = 0,
        OpenPlanOffice = 1,
        MeetingRoom = 2,
        Toilet = 3,
        Corridors = 4,
        Stairs = 5,
    }
}
