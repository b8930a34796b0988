/*
 * Page code-behind that builds its XAML controls, then binds them to the view model passed to its
 * constructor.
 */
using Acr.UserDialogs;
using Syrovio.T4TField.Maui.Helpers;
using Syrovio.T4TField.Maui.Resources;

namespace Syrovio.T4TField.Maui.Pages.OsrtupProgramming;

public partial class OsrtupProgrammingView : BaseView
{
    public OsrtupProgrammingView(OsrtupProgrammingViewModel ostrupProgrammingViewModel)
    {
        InitializeComponent();
        // Child controls inherit this context, so their XAML bindings resolve against this view
        // model.
        BindingContext = ostrupProgrammingViewModel;
    }
}
