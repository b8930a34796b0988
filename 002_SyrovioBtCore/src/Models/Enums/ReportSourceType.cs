/*
 * Report source, 0 from project and 1 from controllers; the ViewModels namespace has a separate
 * copy.
 */
namespace Syrovio.Bt.Core.Models.Enums
{
    public enum ReportSourceType
    {
        FromProject,
        FromControllers
    }
}
