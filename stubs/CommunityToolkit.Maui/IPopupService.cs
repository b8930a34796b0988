// Stand-in for CommunityToolkit.Maui.Core (IPopupService).
using System;

namespace CommunityToolkit.Maui.Core
{
    /// <summary>Shows the popup registered for a view model.</summary>
    public interface IPopupService
    {
        /// <summary>Shows the popup whose view model is <typeparamref name="TViewModel"/>, after <paramref name="onPresenting"/> has set the view model up.</summary>
        void ShowPopup<TViewModel>(Action<TViewModel> onPresenting) where TViewModel : class;
    }
}
