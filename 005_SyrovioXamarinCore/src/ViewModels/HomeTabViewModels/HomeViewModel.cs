/*
 * Keeps the home screen's title and scene availability in step with the active controller. The
 * title is recomputed at construction, on resume and on every connection-state change.
 * SupportsScenes is set only on connection changes, from the controller carried in the message.
 */
namespace Syrovio.Xamarin.Core.ViewModels.HomeTabViewModels
{
    using Syrovio.Xamarin.Core.Common.Contracts;
    using Syrovio.Xamarin.Core.ControllerCommunication;
    using Syrovio.Xamarin.Core.Messages.CurrentController;
    using Syrovio.Xamarin.Core.Resources;
    using Syrovio.Xamarin.Core.Utils;
    using Syrovio.Xamarin.Core.ViewModels.Common;

    using global::Xamarin.Forms;

    /// <summary>
    /// Defines the <see cref="HomeViewModel" />.
    /// </summary>
    [Permission(AppType.Control)]
    public class HomeViewModel : ConnectionBaseViewModel
    {
        #region Fields
        private int _pageIndex;
        private bool _supportsScenes;
        #endregion
        #region Constructor
        public HomeViewModel()
        {
            SetTitle();
        }
        #endregion
        public override void Resumed()
        {
            base.Resumed();
            SetTitle();
        }

        protected override void OnActiveControllerConnectionStateChangedAsync(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            base.OnActiveControllerConnectionStateChangedAsync(controllerConnectionStateMessage);
            SetTitle();
            // Non-admin apps always support scenes; the admin app supports them only for DaliEcoBt
            // or DaliBt controllers.
            SupportsScenes = !Syrovio.IsAdminApp || controllerConnectionStateMessage.BleController.Type == ControllerType.DaliEcoBt || controllerConnectionStateMessage.BleController.Type == ControllerType.DaliBt;
        }
        #region Public Properties
        public bool SupportsScenes
        {
            get{
                return _supportsScenes;}
            set{
                _supportsScenes = value;
                RaisePropertyChanged(() => SupportsScenes);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// When online, the title uses the stored controller info's user name, then its name. Only
        /// if both are empty does it use the connected controller's user name or name. For example,
        /// a stored UserName that is empty and a Name of "Hall" give "Hall", even if the connected
        /// controller has a user name. When offline, the Home resource is shown.
        /// </summary>
        private void SetTitle()
        {
            if (!IsCurrentControllerOffline)
            {
                string userDefinedName = string.IsNullOrEmpty(CurrentControllerInfo.UserName)
                    ? CurrentControllerInfo.Name
                    : CurrentControllerInfo.UserName;
                string connectedControllerName = string.IsNullOrEmpty(ActiveController.ControllerInfo.UserName)
                    ? ActiveController.ControllerInfo.Name
                    : ActiveController.ControllerInfo.UserName;
                Title = string.IsNullOrEmpty(userDefinedName) ? connectedControllerName : userDefinedName;
            }
            else
            {
                Title = AppResources.Home;
            }
        }
        #endregion

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public int PageIndex
        {
            get { return _pageIndex; }
            set
            {
                _pageIndex = value;
                RaisePropertyChanged(() => PageIndex);
            }
        }
    }
}
