/*
 * Edits the switch-off and switch-on limits for advanced light calibration, reading and writing
 * them straight through to the navigation parameter so the opener sees the values the user set.
 * Saving only leaves the view: it cancels when the view was opened modally and closes it
 * otherwise.
 */
using System.Windows.Input;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.ViewModels.Common;

namespace Syrovio.Bt.Core.ViewModels
{
    [Utils.Permission(new[] { AppType.Control })]
    public class AdvancedLightCalibrationLuxEyeSViewModel : ConnectionBaseViewModel
    {
        private ICommand? _saveCommand;

        public AdvancedLightCalibrationLuxEyeSViewModel()
        {
            Title = Resources.AppResources.AdvancedCalibration;
        }

        // Hides the base ClassParameter behind the typed Parameter; the cast throws if the opener
        // passed a different parameter type.
        public new Parameter ClassParameter => (Parameter) base.ClassParameter;

        public int SwitchOffLimit
        {
            get => ClassParameter.SwitchOffLimit;
            set => ClassParameter.SwitchOffLimit = value;
        }

        public int SwitchOnLimit
        {
            get => ClassParameter.SwitchOnLimit;
            set => ClassParameter.SwitchOnLimit = value;
        }

        public ICommand SaveCommand =>
            _saveCommand ??= new Xamarin.Forms.Command(() => { Save(); });

        private System.Threading.Tasks.Task Save()
        {
            return ClassParameter.IsModal ? Cancel() : Close();
        }

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            public int SwitchOffLimit { get; set; }

            public int SwitchOnLimit { get; set; }
        }
    }
}
