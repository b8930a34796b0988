/*
 * Builds the basic home page from its XAML layout and binds it to the view model passed into the
 * constructor.
 */
namespace Syrovio.T4TField.Maui.Pages.BasicHome;

public partial class BasicHomeView : BaseView
{
    public BasicHomeView(BasicHomeViewModel basicHomeViewModel) : base()
    {
        InitializeComponent();
        BindingContext = basicHomeViewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }
}
