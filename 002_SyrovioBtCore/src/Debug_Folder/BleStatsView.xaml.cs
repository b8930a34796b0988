using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.Bt.Core.Views.Common;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.TransmitionModel;
using Syrovio.Bt.Core.DBModel;
using Syrovio.Bt.Core.BleModel;
using Syrovio.Bt.Core.DataBaseController;
using Syrovio.Bt.Core.DataBaseController.DataBaseTables;
using Syrovio.Bt.Core.Model;
using Syrovio.Bt.Core.FileManager;

namespace Syrovio.Bt.Core.Debug_Folder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BleStatsView : BaseTabbedView
    {
        public BleStatsView()
        {
            InitializeComponent();
        }
    }
}
