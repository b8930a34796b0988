/*
 * Shows a popup bound to the supplied dimming-time view model, giving the popup a fixed size on
 * iOS.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

namespace Syrovio.T4TField.Maui.Pages.Features.SubFeatures;

public partial class DimmingTimeView : Popup
{
    public DimmingTimeView(DimmingTimeViewModel dimmingTimeViewModel)
    {
        // Must run first, because it creates the named DimmingTimePopup element used below.
        InitializeComponent();
        BindingContext = dimmingTimeViewModel;
        #region FIX Ios
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            // Other platforms keep the size set at initialization.
            DimmingTimePopup.Size = new Size(600, 400);
        }

        #endregion
    }
}
