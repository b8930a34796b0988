using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.ConfigurationPage
{
  [XamlFilePath("Views/ConfigurationPage/ActiveControllerConfigurationView.xaml")]
  public partial class ActiveControllerConfigurationView
  {
    public ActiveControllerConfigurationView()
    {
      InitializeComponent();
    }
  }
}
