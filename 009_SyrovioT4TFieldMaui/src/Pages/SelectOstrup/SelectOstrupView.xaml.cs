/*
 * Code-behind for the configuration selection page. It builds the XAML-defined UI and uses the
 * injected view model as its binding context.
 */
using System.Collections.ObjectModel;
using CarouselView.Maui;

using Syrovio.T4TField.Maui.Pages.TemplateSelectors;
using Syrovio.T4TField.Maui.Resources;
using Syrovio.T4TField.Maui.Controls.ListItem;

namespace Syrovio.T4TField.Maui.Pages.SelectOstrup;

public partial class SelectOstrupView : BaseView
{
    public ObservableCollection<string> Items { get; set; }

    public SelectOstrupView(SelectOstrupViewModel selectOstrupViewModel)
    {
        InitializeComponent();
        BindingContext = selectOstrupViewModel;
    }
}
