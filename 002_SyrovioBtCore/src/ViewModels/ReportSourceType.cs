/*
 * Distinct from Models.Enums.ReportSourceType despite identical members; converting between them
 * needs a cast.
 */
namespace Syrovio.Bt.Core.ViewModels
{
    public enum ReportSourceType
    {
        FromProject,
        FromControllers
    }
}
