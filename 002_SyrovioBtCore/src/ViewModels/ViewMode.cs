/*
 * View mode; Default is 0, so an uninitialized field reads as Default.
 */
namespace Syrovio.Bt.Core.ViewModels
{
    public enum ViewMode
    {
        Default,
        Create
    }
}
