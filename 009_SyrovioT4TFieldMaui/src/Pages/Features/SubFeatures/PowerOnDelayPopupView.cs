/*
 * A popup whose constructor binds it to the given view model and, on iOS only, fixes its size at
 * 600 by 400.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;

namespace Syrovio.T4TField.Maui.Pages.Features.SubFeatures;

public partial class PowerOnDelayPopupView : CommunityToolkit.Maui.Views.Popup
{
    public PowerOnDelayPopupView(PowerOnDelayPopupViewModel powerOnDelayPopupViewModel)
    {
        InitializeComponent();
        BindingContext = powerOnDelayPopupViewModel;

        // On every other platform the popup keeps its existing size.
        if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.iOS)
        {
            PowerOnDelayPopup.Size = new Microsoft.Maui.Graphics.Size(600, 400);
        }
    }
}
