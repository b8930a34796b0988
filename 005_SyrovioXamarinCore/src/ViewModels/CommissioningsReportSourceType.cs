/*
 * The same three report sources as the Models enum, declared again in the ViewModels namespace.
 */
namespace Syrovio.Xamarin.Core.ViewModels
{
    public enum CommissioningsReportSourceType
    {
        FromProject,
        FromControllers,
        FromCommissionings
    }
}
