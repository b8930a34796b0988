/*
 * The same three report sources as the Models enum of this name, but a separate type.
 */
namespace Syrovio.Bt.Core.ViewModels
{
    public enum CommissioningsReportSourceType
    {
        FromProject,
        FromControllers,
        FromCommissionings
    }
}
