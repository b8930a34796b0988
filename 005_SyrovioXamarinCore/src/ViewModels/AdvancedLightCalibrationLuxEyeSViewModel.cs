/*
 * Edits the switch-off and switch-on limits carried in the caller's Parameter. The properties read
 * and write that object directly, so the view model stores no copy of its own. Saving only closes
 * the view: through Cancel when the view is modal, otherwise through Close.
 */
using System.Windows.Input;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels
{
    using ControllerCommunication.Controller;
    using Syrovio.Xamarin.Core.Common.Contracts;

    [Permission(AppType.Control)]
    public class AdvancedLightCalibrationLuxEyeSViewModel : ConnectionBaseViewModel
    {
        private ICommand _saveCommand;

        public AdvancedLightCalibrationLuxEyeSViewModel()
        {
            Title = AppResources.AdvancedCalibration;
        }

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal) { }

            public int SwitchOffLimit { get; set; }

            public int SwitchOnLimit { get; set; }
        }

        /// <summary>
        /// Hides the base ClassParameter with a cast; the view must be opened with this class's
        /// Parameter.
        /// </summary>
        public Parameter ClassParameter => (Parameter) base.ClassParameter;

        public int SwitchOffLimit
        {
            get { return ClassParameter.SwitchOffLimit; }
            set { ClassParameter.SwitchOffLimit = value; }
        }

        public int SwitchOnLimit
        {
            get { return ClassParameter.SwitchOnLimit; }
            set { ClassParameter.SwitchOnLimit = value; }
        }

        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Command(Save));

        /// <summary>
        /// Nothing is written here; the limit values already sit in the parameter object.
        /// </summary>
        private void Save()
        {
            if (ClassParameter.IsModal)
            {
                Cancel();
                return;
            }

            Close();
        }
    }
}
