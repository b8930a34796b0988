/*
 * A modal picker that records one controller type. Start takes the caller's Parameter. Each of the
 * five select commands writes its ControllerTypes value into that same Parameter object, closes
 * the view and calls OnClose, so the caller reads the choice from the object it passed in. The
 * Is…Supported properties ask the app configuration service about each type, for the view to bind
 * to.
 */
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.ConfigurationWizard
{
    [Permission(AppType.Control)]
    public class SelectControllerTypeViewModel : ConnectionBaseViewModel
    {
        private readonly IAppConfigurationService _appConfigurationService;

        private ICommand _selectLuxEyeDaliBtControllerCommand;
        private ICommand _selectLuxEyeSwitchBtControllerCommand;
        private ICommand _selectDaliEcoBtControllerCommand;
        private ICommand _selectDaliAcuBtControllerCommand;
        private ICommand _selectDaliEcoRtcBtControllerCommand;
        /// <summary>
        /// Set in Start. It stays null if the caller passed nothing, or passed a parameter of
        /// another type.
        /// </summary>
        private Parameter _parameter;

        public SelectControllerTypeViewModel(IAppConfigurationService appConfigurationService)
        {
            Title = AppResources.SelectControllerType;

            _appConfigurationService = appConfigurationService;
        }

        public override void Start()
        {
            base.Start();

            _parameter = ClassParameter as Parameter;
        }

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            public ControllerTypes ControllerType { get; set; }

            public Action OnClose { get; set; }
        }

        /// <summary>
        /// Each select command is built once on first access and cached. All five go through
        /// SetControllerType and differ only in the value they pass.
        /// </summary>
        public ICommand SelectLuxEyeDaliBtControllerCommand => _selectLuxEyeDaliBtControllerCommand ?? (_selectLuxEyeDaliBtControllerCommand = new Command(() =>
        {
            SetControllerType(ControllerTypes.LuxEyeDali);
        }));

        public ICommand SelectLuxEyeSwitchBtControllerCommand => _selectLuxEyeSwitchBtControllerCommand ?? (_selectLuxEyeSwitchBtControllerCommand = new Command(() =>
        {
            SetControllerType(ControllerTypes.LuxEyeSwitch);
        }));

        public ICommand SelectDaliEcoBtControllerCommand => _selectDaliEcoBtControllerCommand ?? (_selectDaliEcoBtControllerCommand = new Command(() =>
        {
            SetControllerType(ControllerTypes.DaliEcoBt);
        }));

        public ICommand SelectDaliAcuBtControllerCommand => _selectDaliAcuBtControllerCommand ?? (_selectDaliAcuBtControllerCommand = new Command(() =>
        {
            SetControllerType(ControllerTypes.DaliAcuBt);
        }));

        public ICommand SelectDaliEcoRtcBtControllerCommand => _selectDaliEcoRtcBtControllerCommand ?? (_selectDaliEcoRtcBtControllerCommand = new Command(() =>
        {
            SetControllerType(ControllerTypes.DaliEcoRtcBt);
        }));

        private void SetControllerType(ControllerTypes controllerType)
        {
            // A null _parameter or an unset OnClose throws inside this block and is swallowed.
            // With a null _parameter nothing happens at all; with a missing OnClose the view has
            // already been told to close.
            try
            {
                // The caller's parameter object is the only channel back for the result.
                _parameter.ControllerType = controllerType;

                // Cancel's task is not awaited, so OnClose runs before the close has finished.
                Cancel();

                _parameter.OnClose();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Each property queries the service on every read, and nothing is cached.
        /// </summary>
        public bool IsLuxEyeSwitchBtSupported => _appConfigurationService.IsControllerTypeSupported(ControllerTypes.LuxEyeSwitch);
        public bool IsLuxEyeDaliBtSupported => _appConfigurationService.IsControllerTypeSupported(ControllerTypes.LuxEyeDali);
        public bool IsDaliEcoBtSupported => _appConfigurationService.IsControllerTypeSupported(ControllerTypes.DaliEcoBt);
        public bool IsDaliAcuBtSupported => _appConfigurationService.IsControllerTypeSupported(ControllerTypes.DaliAcuBt);
        public bool IsDaliEcoRtcBtSupported => _appConfigurationService.IsControllerTypeSupported(ControllerTypes.DaliEcoRtcBt);
    }
}
