/*
 * Builds the page's XAML content and binds it to the view model passed to the constructor, also
 * keeping that view model in a field.
 */
using CommunityToolkit.Maui.Converters;
using Microsoft.Maui.Controls.Xaml;

namespace Syrovio.T4TField.Maui.Pages.SearchingBTDevice;
public partial class SearchingBTDeviceView : BaseView
{
    private readonly SearchingBTDeviceViewModel _searchingBTDeviceViewModel;
    public SearchingBTDeviceView(SearchingBTDeviceViewModel searchingBTDeviceViewModel)
    {
        this.InitializeComponent();
        // Setting the context after InitializeComponent lets the XAML bindings resolve against
        // this view model.
        this.BindingContext = searchingBTDeviceViewModel;
        this._searchingBTDeviceViewModel = searchingBTDeviceViewModel;
    }
}
