/*
 * Source of a status report: 0 from project, 1 from controllers.
 */
namespace Syrovio.Bt.Core.ViewModels
{
    public enum ControllerStatusReportSourceType
    {
        FromProject,
        FromControllers
    }
}
