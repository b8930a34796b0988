/*
 * Two report sources, project or controllers, mirroring the Models ReportSourceType.
 */
namespace Syrovio.Xamarin.Core.ViewModels
{
    public enum ReportSourceType
    {
        FromProject,
        FromControllers
    }
}
