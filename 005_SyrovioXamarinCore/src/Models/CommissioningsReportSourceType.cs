/*
 * Three sources a commissionings report can draw from: project, controllers, or commissionings.
 */
namespace Syrovio.Xamarin.Core.Models
{
    public enum CommissioningsReportSourceType
    {
        FromProject,
        FromControllers,
        FromCommissionings
    }
}
