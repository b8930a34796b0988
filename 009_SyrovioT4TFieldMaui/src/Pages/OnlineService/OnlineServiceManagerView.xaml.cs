/*
 * Code-behind for the online services page: it builds the XAML-defined UI, then uses the injected
 * view model as binding context so bindings resolve against its properties and commands.
 */
using Syrovio.TFTBackend.RestService.Contracts;
using Acr.UserDialogs;
using System.Net.Sockets;


namespace Syrovio.T4TField.Maui.Pages.OnlineService;

public partial class OnlineServiceManagerView : BaseView
{
    readonly OnlineServiceManagerViewModel _onlineServiceManagerViewModel;

    public OnlineServiceManagerView(OnlineServiceManagerViewModel onlineServiceManagerViewModel)
    {
        InitializeComponent();
        BindingContext = onlineServiceManagerViewModel;
        _onlineServiceManagerViewModel = onlineServiceManagerViewModel;
    }
}
