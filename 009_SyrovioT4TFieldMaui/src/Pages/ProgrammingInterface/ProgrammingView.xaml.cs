/*
 * Hosts the programming popup, binding it to the injected ProgrammingViewModel and forwarding the
 * Start event to it. On iOS with the mobile NFC reader, the popup is hidden and shrunk after
 * starting, and the view model's iOS NFC flow takes over.
 */
using Syrovio.T4TField.Maui.Resources;
using Syrovio.TFTBackend;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using MauiButton = Microsoft.Maui.Controls.Button;
using MauiProgressBar = Microsoft.Maui.Controls.ProgressBar;
using MauiLabel = Microsoft.Maui.Controls.Label;
using MauiStackLayout = Microsoft.Maui.Controls.StackLayout;
using Syrovio.T4TField.Maui.Pages.Protection;
using Newtonsoft.Json;
using Syrovio.TFTBackend.PasswordService.Contracts;

namespace Syrovio.T4TField.Maui.Pages.ProgrammingInterface;

public partial class ProgrammingView : Popup
{
    private readonly ProgrammingViewModel _programmingViewModel;

    public ProgrammingView(ProgrammingViewModel programmingViewModel)
    {
        InitializeComponent();

        // One instance serves as both the binding source and the target of Start, so the UI
        // bindings and the calls below act on the same state.
        BindingContext = programmingViewModel;
        _programmingViewModel = programmingViewModel;

        //prevent users from closing the popup
        CanBeDismissedByTappingOutsideOfPopup = false;
    }

    public void Start(object sender, EventArgs e)
    {
        _programmingViewModel.Start();

        if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.iOS)
        {
            if (_programmingViewModel.GetCurrentNFCInterfaceType() == Syrovio.TFTBackend.NfcService.NfcDataTypes.NfcReaderType.Mobile)
            {
                // Hiding the content, shrinking the popup to 1 by 1 and allowing outside-tap
                // dismissal leaves the screen to the iOS NFC session started next. On other
                // platforms or readers the popup stays as built.
                ProgrammingPopup.Content.IsVisible = false;
                this.CanBeDismissedByTappingOutsideOfPopup = true;
                ProgrammingPopup.Size = new Microsoft.Maui.Graphics.Size(1,1);
                _programmingViewModel.StartNfcIos();
            }
        }
    }
}
