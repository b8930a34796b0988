using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.InputDeviceList
{
    [Permission(AppType.Config)]
    public class InputDeviceListViewModel : ConnectionBaseViewModel
    {
        public class Parameters : BaseViewModelParameter
        {
            public Parameters(bool isModal) : base(isModal)
            {
                IsNewFilter = false;
                FilterByChannelType = InputChannelType.Unknown;
                FilterByDeviceType = InputDeviceType.Unknown;
                IdDeviceSelected = 0;
            }

            public bool IsNewFilter { get; set; }
            public InputChannelType FilterByChannelType { get; set; }
            public InputDeviceType FilterByDeviceType { get; set; }
            public string TypeFilter
            {
                get
                {
                    if ((this.FilterByChannelType != InputChannelType.Unknown) || (this.FilterByDeviceType != InputDeviceType.Unknown))
                    {
                        if (this.FilterByChannelType != InputChannelType.Unknown) return $"ChanneType_{this.FilterByChannelType}";
                        return $"DeviceType_{this.FilterByDeviceType}";
                    }
                    return "None";
                }
            }

            public int IdDeviceSelected { get; set; }
        }

        public new Parameters ClassParameter => (Parameters)base.ClassParameter;

        private IdentifyV2CharacteristicHandler _identifyV2;
        private string _selectedFilter;

        private InputDeviceListItemViewModel _selectedInputDeviceListItem;
        public InputDeviceListItemViewModel SelectedInputDeviceListItem
        {
            get { return _selectedInputDeviceListItem; }
            set
            {
                if (_selectedInputDeviceListItem != null)
                {
                    _selectedInputDeviceListItem.IsSelected = false;
                }

                _selectedInputDeviceListItem = value;

                if (_selectedInputDeviceListItem != null)
                {
                    _selectedInputDeviceListItem.IsSelected = true;
                }

                RaisePropertyChanged(nameof(SelectedInputDeviceListItem));
            }
        }

        /// <summary>
        /// Con virtual inputdevices contiene la lista definitiva de dispositivos virtuales.
        /// Uno para cada dispositivo presente en la red.
        /// </summary>
        public ObservableCollectionEx<InputDeviceListItemViewModel> VirtualInputDevices { get; set; } = new ObservableCollectionEx<InputDeviceListItemViewModel>();

        /// <summary>
        /// Contiene la lista ordenada y quizás filtrada de dispositivos para mostrar en la lista.
        /// </summary>
        public ObservableCollectionEx<InputDeviceListItemViewModel> InputDevicesListFiltered { get; set; } = new ObservableCollectionEx<InputDeviceListItemViewModel>();


        /// <summary>
        /// Picker list for change LightOn LightOff actions in JP-
        /// </summary>
        public IList<PickerItemViewModel> LsPdActionsList { get; set; }


        /// <summary>
        /// Verdadero in form should show IP-Sensor Advanced Configuration picker
        /// </summary>
        public bool IsInpDevAdvancedConfigurationPdVisible => IsInpDevAdvancedConfigurationPdSupported && this.ActiveController.IsGroupingEnabled;


        /// <summary>
        /// Indica si hay que mostrar solo los input device de un tipo especifico
        /// </summary>
        public bool IsFilterEnabled => _selectedFilter != "All";

        /// <summary>
        /// Command invoked when user drags to refresh input devices list
        /// </summary>
        public ICommand RefreshInputDeviceListCommand { get; private set; }

        private bool _isInputDeviceListRefreshing;

        public bool IsInputDeviceListRefreshing
        {
            get { return _isInputDeviceListRefreshing; }
            set
            {
                if (_isInputDeviceListRefreshing == value)
                    return;

                _isInputDeviceListRefreshing = value;
                RaisePropertyChanged(() => IsInputDeviceListRefreshing);
            }
        }

        /// <summary>
        /// Command invoked when user taps on input devices options menu command
        /// </summary>
        public ICommand ShowInputDevicesOptionsCommand { get; private set; }

        /// <summary>
        /// Visible si la opción de menu es soportada por la aplicación y por el controlador
        /// </summary>
        public bool IsInputDevicesOptionsMenuVisible => IsSupportedByApp(AppFeaturesType.InputDevicesListOptionMenu) && IsSupportedByController(ControllerFeaturesType.ResetInputDevices);

        public InputDeviceListViewModel()
        {
            _identifyV2 = (IdentifyV2CharacteristicHandler)ActiveController.IdentifyV2;
            _selectedFilter = ""; //Para que el setter se active con "All"
            Title = AppResources.InputDeviceManager_MnuMain;
            InitializeCommands();
            InitializeControls();
        }

        public override async void Start()
        {
            base.Start();

            EventAggregator.Subscribe<InputDeviceIdentifyV2Event, IdentifyV2data>(OnInpDevIdentifyV2);
            EventAggregator.Subscribe<DeviceConfigurationChangedEvent, byte>(OnDeviceConfigurationChanged);
            _ = EventAggregator.Subscribe<LsActiveSensorChangeEvent>(OnLsActiveSensorChanged);

            try
            {
                if (base.ActiveController != null)
                {
                    IsBusy = true;

                    if (this.ClassParameter?.IsNewFilter ?? false)
                    {
                        await this.SelectFilter(ClassParameter.TypeFilter);
                        this.ClassParameter.IsNewFilter = false;
                    }
                    else
                    {
                        await this.SelectFilter("All");
                    }

                    await this.ConvertMotionDetectorBasicToAdvancedConfiguration();
                }
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(Start),ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
        }

        public override async void Suspended()
        {
            base.Suspended();
            await _identifyV2.StopAllFieldDevicesAsync();
        }

        public override async System.Threading.Tasks.Task<bool> Close()
        {
            bool retVal = await base.Close();
            if (retVal)
            {
                retVal = await _identifyV2.StopAllFieldDevicesAsync();
            }
            return retVal;
        }

        private async System.Threading.Tasks.Task ConvertMotionDetectorBasicToAdvancedConfiguration()
        {
            if ((this.IsInpDevAdvancedConfigurationPdSupported) && (this.ActiveController.IsGroupingEnabled) && !(this.ActiveController.Configuration.MdAutomaticSwitchOn))
            {
                //El motion detector ahora se debe configurar para que se apague al detectar movimiento y se encienda al
                //no detectarlo. (Before it switched on when an movement was detected)
                foreach (InputDeviceListItemViewModel inpVm in from x in this.VirtualInputDevices where (x.FuncMultiType == InputDeviceType.MotionDetector || x.FuncMultiType == InputDeviceType.MultiLsPd) select x)
                {
                    foreach (InpDevChannelViewModel ch1Vm in from x in inpVm.InputDeviceChannels where x.FuncType == InputChannelType.MotionDetector select x)
                    {
                        if (ch1Vm.SensorEnabled)
                        {
                            //Create light-off action in the motion detector
                            await ch1Vm.SetLsPdActionTypeAsync(LsPdActionsFlags.OnlyOff);
                        }
                        else
                        {
                            await ch1Vm.SetLsPdActionTypeAsync(LsPdActionsFlags.None);
                        }
                    }
                }

                //Update MdAutomaticSwitchOn in controller
                this.ActiveController.Configuration.MdAutomaticSwitchOn = true;
                await this.ActiveController.Configuration.ConfigParameters.MdAutomaticSwitchOn.SetAsync();
            }
        }

        private void OnDeviceConfigurationChanged(byte deviceId)
        {
            InputDeviceListItemViewModel deviceVm = this.InputDevicesListFiltered.FirstOrDefault(x => x.DeviceId == deviceId);
            deviceVm?.RaisePropertyChanged("Image");
        }

        private async void OnInpDevIdentifyV2(IdentifyV2data data)
        {
            IInputDevice channelCfg = ActiveController.InpDevicesManager.InputChannelsList?.Find(x => x.ChannelAddress == data.Address) as IInputDevice;
            if (channelCfg != null)
            {
                InputDeviceListItemViewModel device = this.InputDevicesListFiltered.FirstOrDefault(x => x.DeviceId == channelCfg.DeviceId);
                if (device == null)
                    return;
                this.SelectedInputDeviceListItem = device;
                //Visual identification
                await device.IdentifyCell(data.Address, false);
            }
        }

        /// <summary>
        /// Calcula cuantos sensores de luz hay actualmente activos.
        /// </summary>
        private void OnLsActiveSensorChanged()
        {
            var segNum = this.HowManyLsSensorAreActive();
            this.ActiveController.HowManyLsSensorAreActive = segNum;
        }

        private void InitializeCommands()
        {
            RefreshInputDeviceListCommand = new Command(async () =>
            {
                IsInputDeviceListRefreshing = true;
                await RefreshInputDeviceListAsync(true);
                IsInputDeviceListRefreshing = false;
            });

            ShowInputDevicesOptionsCommand = new Command(ShowInputDevicesOptionsMnu);
        }

        private  void ShowInputDevicesOptionsMnu()
        {
            var actionSheetConfig = new ActionSheetConfig
            {
                Title = AppResources.Options,
                Cancel = new ActionSheetOption(AppResources.Cancel),
                Options = new List<ActionSheetOption>()
            };

            if (IsSupportedByController(ControllerFeaturesType.ResetInputDevices))
            {
                actionSheetConfig.Options.Add(new ActionSheetOption(AppResources.OptMnu_ResetInputDevices, async () =>
                {
                    await ResetInputDevicesAsync();
                }));
            }

            UserDialogs.ActionSheet(actionSheetConfig);
        }

        private async System.Threading.Tasks.Task ResetInputDevicesAsync()
        {
            bool response = await UserDialogs.ConfirmAsync(AppResources.ResetInputDevicesConfiguration_Msg, AppResources.OptMnu_ResetInputDevices, AppResources.Yes, AppResources.No);

            if (response)
            {
                await ActiveController.ResetInputDevices();
                await RefreshInputDeviceListAsync(true);
            }
        }

        private void InitializeControls()
        {
            //Create picker list for lsPd actions
            LsPdActionsList = new System.Collections.ObjectModel.ObservableCollection<PickerItemViewModel>()
            {
                CreateVm(LsPdActionsFlags.None),
                CreateVm(LsPdActionsFlags.OnlyOn),
                CreateVm(LsPdActionsFlags.OnlyOff),
                CreateVm(LsPdActionsFlags.OnOff)
            };
        }

        /// <summary>
        /// Create item for LsPdActionsFlags picker
        /// </summary>
        /// <param name="option"></param>
        /// <returns></returns>
        private PickerItemViewModel CreateVm(Enum option)
        {
            string desc;
            if (option.GetType() == typeof(LsPdActionsFlags))
            {
                desc = Utils.Utils.ConvertLsPdActionsToString((LsPdActionsFlags)option);
            }
            else
            {
                throw new ArgumentException("Invalid argument type", nameof(option));
            }

            PickerItemViewModel pickerVm = new PickerItemViewModel(option, desc);
            return pickerVm;
        }

        /// <summary>
        /// Lee la lista de dispositivos de entrada (en si se leen los campos LSPD que indican las relaciones entre dispositivos)
        /// y actualiza la lista de dispositivos.
        /// </summary>
        /// <param name="forceRead"></param>
        /// <returns></returns>
        private async System.Threading.Tasks.Task RefreshInputDeviceListAsync(bool forceRead = false)
        {
            try
            {
                IsBusy = true;

                // Update input devices list
                if (await ActiveController.InpDevicesManager.InputDevicesList_UpdateAsync(true))
                {
                    await UpdateFilteredItems();
                }
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(RefreshInputDeviceListAsync), ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async System.Threading.Tasks.Task UpdateListDataAsync()
        {
            if (VirtualInputDevices?.Count > 0)
                VirtualInputDevices?.Clear();

            if (ActiveController.InpDevicesManager.InputDevicesList?.Count > 0)
            {
                //Virtual device InputDevice = InputDeviceChannels + InputDevices
                foreach (var iDev in ActiveController.InpDevicesManager.InputDevicesList)
                {
                    InputDeviceListItemViewModel vInpDev = new InputDeviceListItemViewModel(this, iDev.FuncType, iDev.DeviceId);
                    vInpDev.ControllerId = iDev.ControllerId;
                    vInpDev.DeviceType = iDev.DeviceType;
                    foreach (var iCha in iDev.ChannelList)
                    {
                        vInpDev.InputDeviceChannels.Add(new InpDevChannelViewModel()
                        {
                            DeviceId = iCha.DeviceId,
                            ChannelAddress = iCha.ChannelAddress,
                            ChannelType = iCha.ChannelType,
                            ChannelPos = iCha.ChannelPos,
                            FuncType = iCha.FuncType,
                        });
                    }
                    await vInpDev.UpdateChannelConfigurationAsync();


                    VirtualInputDevices?.Add(vInpDev);
                }

                //Para ello lo ordena por el descriptor funcional y después por DeviceId
                var lsSorted = VirtualInputDevices?.OrderBy(x => x.FuncMultiType).ThenBy(x => x.DeviceId);
                //Vuelve a construir la lista ordenada
                VirtualInputDevices = new ObservableCollectionEx<InputDeviceListItemViewModel>(lsSorted);

                OnLsActiveSensorChanged();
            }
        }

        /// <summary>
        /// Aplica el filtro que haya en ese momento a la lista de dispositivos virtuales VirtualInputDevices y
        /// genera la lista InputDevicesListFiltered.
        /// </summary>
        /// <returns></returns>
        private async System.Threading.Tasks.Task UpdateFilteredItems()
        {
            //Actualiza la lista de dispositivos virtuales VirtualInputDevices
            await UpdateListDataAsync();

            //Despues genera la lista de dispositivos que correpsonde a lo que se muestra InputDevicesListFiltered.

            if (IsFilterEnabled)
            {
                if (ClassParameter.FilterByChannelType != InputChannelType.Unknown)
                {
                    //Obtiene la lista de dispositivos virtuales filtrada segun el tipo de canal indicado en ClassParameter.FilterByChannelType
                    InputChannelType flt = ClassParameter.FilterByChannelType;
                    var lsSorted = VirtualInputDevices.Where(x => x.InputDeviceChannels.Any(y => y.FuncType == flt));
                    InputDevicesListFiltered = new ObservableCollectionEx<InputDeviceListItemViewModel>(lsSorted);
                }
                if (ClassParameter.FilterByDeviceType != InputDeviceType.Unknown)
                {
                    //Obtiene la lista de dispositivos virtuales filtrada segun el tipo de dispositivo indicado en ClassParameter.FilterByDeviceType
                    InputDeviceType flt = ClassParameter.FilterByDeviceType;
                    var lsSorted = VirtualInputDevices.Where(x => x.FuncMultiType == flt);
                    InputDevicesListFiltered = new ObservableCollectionEx<InputDeviceListItemViewModel>(lsSorted);
                }
            }
            else
            {
                this.InputDevicesListFiltered = new ObservableCollectionEx<InputDeviceListItemViewModel>(VirtualInputDevices);
            }

            await RaisePropertyChanged(nameof(InputDevicesListFiltered));
        }


        /// <summary>
        /// Starts LED Blink for input device
        /// </summary>
        /// <param name="vidvm"></param>
        /// <param name="activate"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task SendIdentify(InputDeviceListItemViewModel vidvm, bool activate)
        {
            bool retVal;
            UserDialogs.ShowLoading(AppResources.PleaseWait);

            if (await this.CancelAllIdentify())
            {
                //Espera un poco para esperar a que se apaguen las luminarias de la visualizacion anterior
                await System.Threading.Tasks.Task.Delay(1000);

                if (activate && vidvm.DeviceId > 0)
                {
                    retVal = await _identifyV2.StartFieldDeviceAsync(FieldDeviceType.InputDevice, vidvm.IdentifyAddress, 0xFF);
                    if (retVal)
                    {
                        vidvm.IdentifyCell(-1, false);
                    }
                    else
                    {
                        UserDialogs.Alert(AppResources.Grouping_IdentifyError + " " + vidvm.Name);
                    }
                }
            }
            else
            {
                UserDialogs.Alert(AppResources.Grouping_IdentifyError + " " + vidvm.Name);
            }

            UserDialogs.HideLoading();
        }

        /// <summary>
        /// Cancel all blinking task in progress
        /// </summary>
        /// <returns></returns>
        private async System.Threading.Tasks.Task<bool> CancelAllIdentify()
        {
            bool retVal = true;

            //Solo si hay alguna identificacion en progreso
            if (InputDevicesListFiltered.Count(x => x.IsInIdentificationMode) > 0)
            {
                retVal = await _identifyV2.StopAllFieldDevicesAsync();
                if (retVal)
                {
                    foreach (InputDeviceListItemViewModel vidvm in InputDevicesListFiltered)
                    {
                        if (vidvm.IsInIdentificationMode)
                        {
                            await vidvm.IdentifyCell(-1, true);
                        }
                    }
                }
            }
            return retVal;
        }

        private async System.Threading.Tasks.Task SelectFilter(string filter)
        {
            // Si el filtro es distinto de "All" y ChannelType.None, se aplica el filtro, en caso contrario se muestra la lista completa. La condición es "All", por eso son posibles
            // distintos filtro sin que se informe de todos los tipos de canal o dispositivo.
            string fltNew = filter;
            if (fltNew != "All" && ClassParameter.TypeFilter == "None")
                fltNew = "All";

            //Actualiza la lista solo si el filtro es distinto de anterior.
            if (fltNew != _selectedFilter)
            {
                this._selectedFilter = fltNew;

                IsBusy = true;
                await UpdateFilteredItems();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Queries how many LS sensors are actually active (on).
        /// </summary>
        public int HowManyLsSensorAreActive()
        {
            int retVal = 0;

            if (VirtualInputDevices != null)
            {
                foreach (var inpDevVm in this.VirtualInputDevices)
                {
                    int segNum = inpDevVm.InputDeviceChannels.Count(x => x.FuncType == InputChannelType.LightSensor && x.SensorEnabled == true);
                    retVal += segNum;
                }
            }

            return retVal;
        }
    }
}
