/*
 * Code-behind for a XAML view; its constructor only builds the layout declared in markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.ConfigurationPage
{
  public partial class ActiveControllerConfigurationView
  {
    public ActiveControllerConfigurationView()
    {
      InitializeComponent();
    }
  }
}
