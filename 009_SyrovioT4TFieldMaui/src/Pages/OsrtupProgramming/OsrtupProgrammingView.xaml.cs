using Acr.UserDialogs;
using Syrovio.T4TField.Backend.Data;
using Syrovio.T4TField.Backend.Extensions;
using Syrovio.T4TField.Backend.Interfaces.BluetoothLE;
using Syrovio.T4TField.Backend.Interfaces.Data;
using Syrovio.T4TField.Maui.Data;
using Syrovio.T4TField.Maui.Delivery;
using Syrovio.T4TField.Maui.Extensions;
using Syrovio.T4TField.Maui.Helpers;
using Syrovio.T4TField.Maui.Pages.NfcCheck;
using Syrovio.T4TField.Maui.Pages.ReportForm;
using Syrovio.T4TField.Maui.Resources;

namespace Syrovio.T4TField.Maui.Pages.OsrtupProgramming;

public partial class OsrtupProgrammingView : BaseView
{
    public OsrtupProgrammingView(OsrtupProgrammingViewModel ostrupProgrammingViewModel)
    {
        InitializeComponent();
        BindingContext = ostrupProgrammingViewModel;
    }
}
