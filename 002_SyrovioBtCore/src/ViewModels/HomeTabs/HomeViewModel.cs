/*
 * Drives the home screen's title and scene-tab visibility from the active controller. The title is
 * refreshed from the constructor, on each ViewAppearing, on each connection-state change and on
 * each ControllerNameChangedEvent. Scene support is re-read on appearing and on connection
 * changes. Both flows read controller state that ConnectionBaseViewModel supplies. PageIndex only
 * stores the selected tab and notifies bindings.
 */
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.Messages.CurrentController;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.Resources;
using System;
using Syrovio.Bt.Core.Helpers;

namespace Syrovio.Bt.Core.ViewModels.HomeTabs
{
    [Permission(AppType.Control)]
    public class HomeViewModel : ConnectionBaseViewModel
    {      
        private int _pageIndex;

        /// <summary>
        /// Offline yields "-" rather than an empty string, so SetTitle shows "-" as the title
        /// instead of falling back to the Home resource.
        /// </summary>
        public string ControllerName
        {
            get
            {
                if (IsCurrentControllerOffline)
                    return "-";
                return GetControllerName();
            }
        }

        /// <summary>
        /// Starts true, so the scenes tab is shown until SetSceneTabSupport reads a value from an
        /// online controller; while offline the last value is kept.
        /// </summary>
        private bool _supportsScenes = true;


        public HomeViewModel()
        {
            SetTitle();

            EventAggregator.Subscribe<ControllerNameChangedEvent>(OnControllerNameChanged);
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            SetTitle();
            SetSceneTabSupport();
        }

        protected override void OnActiveControllerConnectionStateChangedAsync(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            base.OnActiveControllerConnectionStateChangedAsync(controllerConnectionStateMessage);

            SetTitle();
            SetSceneTabSupport();
        }

        public virtual void OnControllerNameChanged()
        {                
            RaisePropertyChanged(nameof(ControllerName));
            SetTitle();
        }

        /// <summary>
        /// Picks a name in this order: CurrentControllerInfo.UserName, then
        /// CurrentControllerInfo.Name, then the same two from ActiveController.ControllerInfo. For
        /// example, if CurrentControllerInfo has no user name and its Name is "Hall", the result is
        /// "Hall"; ActiveController is still read but not used.
        /// </summary>
        private string GetControllerName()
        {
            if (IsCurrentControllerOffline)
                return string.Empty;

            var currentUserName = string.IsNullOrEmpty(CurrentControllerInfo.UserName)
                ? CurrentControllerInfo.Name
                : CurrentControllerInfo.UserName;
            var controllerUserName = string.IsNullOrEmpty(ActiveController.ControllerInfo.UserName)
                ? ActiveController.ControllerInfo.Name
                : ActiveController.ControllerInfo.UserName;

            if (!string.IsNullOrEmpty(currentUserName))
                return currentUserName;

            return controllerUserName;
        }

        public bool SupportsScenes
        {
            get => _supportsScenes;
            set
            {
                _supportsScenes = value;
                RaisePropertyChanged(nameof(SupportsScenes));
            }
        }

        void SetSceneTabSupport()
        {
            if (IsCurrentControllerOffline)
                return;

            // Any exception while reading IsScenesSupported is treated as no scene support, which
            // hides the tab instead of failing the view.
            try
            {
                SupportsScenes = IsScenesSupported;
            }
            catch
            {
                SupportsScenes = false;
            }

        }

        /// <summary>
        /// A null or empty name, for example when neither info object carries a name, falls back to
        /// the localized Home text.
        /// </summary>
        private void SetTitle()
        {
            Title = string.IsNullOrEmpty(ControllerName) ? AppResources.Home : ControllerName;
        }
        public int PageIndex
        {
            get { return _pageIndex; }
            set
            {
                _pageIndex = value;
                this.RaisePropertyChanged(nameof(PageIndex));
            }
        }
    }
}
