/*
 * Code-behind for a XAML-compiled BaseView that loads its markup and passes its binding context on
 * to LicensesWebView.
 */
using Syrovio.Xamarin.Core.Views.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Xamarin.Core.Views.Info
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class LicensesView : BaseView
  {
    public LicensesView()
    {
      InitializeComponent();
    }

    protected override void OnBindingContextChanged()
    {
      base.OnBindingContextChanged();
      // Copies the new context onto the web view each time it changes, after the base handler has
      // run.
      LicensesWebView.BindingContext = BindingContext;
    }
  }
}
