/*
 * Six kinds of request, numbered 0 to 5 in declaration order.
 */
namespace Syrovio.Xamarin.Core.ViewModels.Common
{
    public enum RequestType
    {
        Root,
        Modal,
        Clean,
        None,
        PreAppStart,
        MasterDetail
    }
}
