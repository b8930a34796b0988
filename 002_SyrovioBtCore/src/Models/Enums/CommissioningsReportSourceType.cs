/*
 * Report source choice, with the same members as the ViewModels enum of this name.
 */
namespace Syrovio.Bt.Core.Models.Enums
{
    public enum CommissioningsReportSourceType
    {
        FromProject,
        FromControllers,
        FromCommissionings
    }
}
