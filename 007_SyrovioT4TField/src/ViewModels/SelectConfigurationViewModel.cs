using System.Collections.Generic;
using Syrovio.T4TField.Messaging.Events;
using MvvmCross.Commands;
using Syrovio.T4TField.Helpers;
using Syrovio.TFTBackend;
using Syrovio.TFTBackend.PersistenceService;
using Rg.Plugins.Popup.Services;

namespace Syrovio.T4TField.ViewModels
{
    /// <summary>
    /// View model for the drop down.
    /// </summary>
    public class SelectConfigurationViewModel: BaseViewModel
    {
        private bool _selectionDone;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectConfigurationViewModel"/> class.
        /// </summary>
        public SelectConfigurationViewModel()
        {
            SelectItemCommand = new MvxCommand<EcgDeviceInfo>(OnSelectItemCommand);
            Title = Resources.AppResources.SelectConfigurationTitle;
        }

        /// <summary>
        /// Starts this instance.
        /// </summary>
        public override void Start()
        {
            base.Start();
            this.Items = (this.ClassParameter as Parameter)?.Items;
        }

        /// <summary>
        /// Gets the select item command.
        /// </summary>
        public IMvxCommand SelectItemCommand { get; }

        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        public List<EcgDeviceInfo> Items { get; set; }

        /// <summary>
        /// Gets the selected item.
        /// </summary>
        public EcgDeviceInfo DeviceInfo { private set; get; }

        private async void OnSelectItemCommand(EcgDeviceInfo item)
        {
            DeviceInfo = item;
            await PopupNavigation.Instance.PopAsync();
            Logger.Trace($"SelectConfigurationViewModel.OnSelectItemCommand {item.Description}");
            _messenger.Publish(new SelectedConfigurationEvent(this, item.Id));
            _selectionDone = true;
        }

        public override void Close()
        {
            if(!_selectionDone)
                _messenger.Publish(new SelectedConfigurationEvent(this, -1));
            base.Close();
        }

        /// <summary>
        /// Parameters passed to the view model.
        /// </summary>
        public class Parameter : BaseViewModelParameter
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="Parameter"/> class.
            /// </summary>
            /// <param name="isModal">If set to <c>true</c> [is modal].</param>
            /// <param name="items">The items.</param>
            public Parameter(bool isModal, List<EcgDeviceInfo> items)
                : base(isModal)
            {
                Items = items;
            }

            /// <summary>
            /// Gets the items.
            /// </summary>
            public List<EcgDeviceInfo> Items { get; }
        }
    }
}
