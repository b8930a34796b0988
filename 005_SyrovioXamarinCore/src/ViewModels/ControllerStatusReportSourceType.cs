/*
 * Two sources for a controller status report, project or controllers, with values 0 and 1.
 */
namespace Syrovio.Xamarin.Core.ViewModels
{
    public enum ControllerStatusReportSourceType
    {
        FromProject,
        FromControllers
    }
}
