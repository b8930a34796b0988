/*
 * Presentation policy; AllowMultipleInstances is 0 and is therefore the default value.
 */
namespace Syrovio.Bt.Core.ViewPresenter
{
    public enum ViewModelPresentationType
    {
        AllowMultipleInstances,
        AllowSingleInstanceOnTop
    }
}
