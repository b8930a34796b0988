/*
 * Page that takes its view model through the constructor and uses it as the data source for its
 * XAML bindings.
 */
namespace Syrovio.T4TField.Maui.Pages.CopyPasteConfiguration;

public partial class CopyPasteConfigurationView : BaseView
{
    CopyPasteConfigurationViewModel _copyPasteConfigurationViewModel;

    public CopyPasteConfigurationView(CopyPasteConfigurationViewModel copyPasteConfigurationViewModel)
    {
        InitializeComponent();

        // Bindings declared in the XAML look up their paths on this view model.
        BindingContext = copyPasteConfigurationViewModel;
    }
}
