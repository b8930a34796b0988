namespace Syrovio.Bt.Core.Views
{
    using global::Syrovio.Bt.Core.Resources;
    using global::Syrovio.Bt.Core.Views.Common;
    using global::Syrovio.Bt.Core.Views.Common.Controls;

    using Xamarin.Forms;

    /// <summary>
    /// Defines the <see cref="StorageView" />.
    /// </summary>
    public partial class StorageView : BaseView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StorageView" /> class.
        /// </summary>
        public StorageView()
        {
            this.InitializeComponent();
        }
    }
}
