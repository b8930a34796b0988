/*
 * Presentation choice that allows either multiple instances or only a single instance on top.
 */
namespace Syrovio.Xamarin.Core.ViewPresenter
{
    public enum ViewModelPresentationType
    {
        AllowMultipleInstances,
        AllowSingleInstanceOnTop
    }
}
