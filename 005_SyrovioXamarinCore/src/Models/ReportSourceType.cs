/*
 * Two report sources, project or controllers, numbered 0 and 1.
 */
namespace Syrovio.Xamarin.Core.Models
{
    public enum ReportSourceType
    {
        FromProject,
        FromControllers
    }
}
