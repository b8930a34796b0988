/*
 * Shows a popup bound to the tuning factor view model it is given, and on iOS only sets the
 * element named TuningFactoryPopup to a fixed 300 by 200 size.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Layouts;
using Syrovio.T4TField.Maui.Controls;

namespace Syrovio.T4TField.Maui.Pages.Features.SubFeatures;

public partial class TuningFactorPopupView : Popup
{
    private int Value;
    private int? MinValue;
    private int? MaxValue;
    private List<XFormNumberPicker> Values;
    
    public TuningFactorPopupView(TuningFactorPopupViewModel tuningFactorPopupViewModel)
    {
        // This must run first because it builds the XAML elements, including the one the iOS
        // resize below uses.
        InitializeComponent();

        BindingContext = tuningFactorPopupViewModel;

        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            TuningFactoryPopup.Size = new Size(300, 200);
        }
    }
}
