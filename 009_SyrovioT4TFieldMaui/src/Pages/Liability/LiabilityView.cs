/*
 * Page that binds to the injected LiabilityViewModel once its components are initialized.
 */
namespace Syrovio.T4TField.Maui.Pages.Liability;

public partial class LiabilityView : BaseView
{
    public LiabilityView(LiabilityViewModel liabilityViewModel)
    {
        InitializeComponent();
        BindingContext = liabilityViewModel;
    }
}
