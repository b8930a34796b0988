/*
 * Lists six room profiles, numbered 0 through 5 in declaration order.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration
{
    public enum ProfileType
    {
        SingleOffice, OpenPlanOffice, MeetingRoom, Toilet, Corridors, Stairs
    }
}
