/*
 * Two view enums: ViewMode picks between default and create mode, and ReturnState lists five ways
 * a view can end.
 */
using MvvmCross.Core.Navigation;
using MvvmCross.Core.Localization;
using MvvmCross.Core.ViewModels;
using Syrovio.Xamarin.Core.ViewModels.Common;

namespace Syrovio.Xamarin.Core.ViewModels
{
    public enum ViewMode
    {
        Default,
        Create
    }

    public enum ReturnState
    {
        Cancel,
        Ok,
        Save,
        Error,
        Back
    }
}
