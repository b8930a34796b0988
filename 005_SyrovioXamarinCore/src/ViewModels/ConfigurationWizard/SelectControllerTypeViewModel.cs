/*
 * Lets the user pick one of four controller types and tells the caller which one was chosen. Start
 * stores the Parameter that the caller passed in. Each command writes its type into that
 * Parameter, closes the screen and calls OnClose with no arguments, so the caller reads the choice
 * back from the same object. The Is…Supported flags ask the user service whether each type is
 * available, presumably so the view can show or hide each option.
 */
using System;
using System.Windows.Input;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.Messages;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels.ConfigurationWizard
{
    [Permission(global::Syrovio.Xamarin.Core.Common.Contracts.AppType.Control)]
    public class SelectControllerTypeViewModel : ConnectionBaseViewModel
    {
        private readonly IUserService _userService;
        /// <summary>
        /// Start sets this, and SetControllerType writes the chosen type into it.
        /// </summary>
        private Parameter _parameter;
        private ICommand _selectLuxeyeDaliControllerCommand;
        private ICommand _selectDaliEcoControllerCommand;
        private ICommand _selectDaliConControllerCommand;
        private ICommand _selectLuxeyeSwitchControllerCommand;

        public SelectControllerTypeViewModel(IUserService userService)
        {
            _userService = userService;
            Title = AppResources.SelectControllerType;
        }

        public ICommand SelectLuxeyeSwitchControllerCommand => _selectLuxeyeSwitchControllerCommand ?? (_selectLuxeyeSwitchControllerCommand = new Command(() =>
              {
                  SetControllerType(ControllerType.Switch);
              }));

        public ICommand SelectLuxeyeDaliControllerCommand => _selectLuxeyeDaliControllerCommand ?? (_selectLuxeyeDaliControllerCommand = new Command(() =>
             {
                 SetControllerType(ControllerType.Dali);
             }));

        public ICommand SelectDaliEcoControllerCommand => _selectDaliEcoControllerCommand ?? (_selectDaliEcoControllerCommand = new Command(() =>
              {
                  SetControllerType(ControllerType.DaliEcoBt);
              }));

        public ICommand SelectDaliConControllerCommand => _selectDaliConControllerCommand ?? (_selectDaliConControllerCommand = new Command(() =>
              {
                  SetControllerType(ControllerType.DaliBt);
              }));

        /// <summary>
        /// The type is set before OnClose runs so that the callback sees it, and Cancel closes the
        /// screen before that. Any exception in these steps is caught and discarded.
        /// </summary>
        private void SetControllerType(ControllerType controllerType)
        {
            try
            {
                _parameter.ControllerType = controllerType;
                Cancel();
                _parameter.OnClose();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This checks DaliBt, the same type that SelectDaliConControllerCommand sets.
        /// </summary>
        public bool IsDaliAcuSupported => _userService.IsControllerTypeSupported(ControllerType.DaliBt);

        public bool IsLuxeyeSwitchSupported => _userService.IsControllerTypeSupported(ControllerType.Switch);

        public bool IsLuxeyeDaliSupported => _userService.IsControllerTypeSupported(ControllerType.Dali);

        public bool IsDaliEcoSupported => _userService.IsControllerTypeSupported(ControllerType.DaliEcoBt);

        public override void Start()
        {
            base.Start();
            _parameter = ClassParameter as Parameter;
        }

        /// <summary>
        /// OnClose takes no argument, so ControllerType is the only way the choice gets back to the
        /// caller.
        /// </summary>
        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            public ControllerType ControllerType { get; set; }
            public Action OnClose { get; set; }
        }
    }
}
