/*
 * Light-sensor and motion-detector configuration view model that exposes a target-group toggle
 * command; the command is created on first access and cached in a field.
 */
using Syrovio.Bt.Core.ViewModels.Common;
using System.Windows.Input;

namespace Syrovio.Bt.Core.ViewModels.InputDeviceList
{
    public class InpDevConf_LsPdViewModel : BaseViewModel
    {
        private ICommand _targetGroupToggleCommand;

        public InpDevConf_LsPdViewModel()
        {
        }

        public ICommand TargetGroupToggleCommand
        {
            get
            {
                return _targetGroupToggleCommand ?? (_targetGroupToggleCommand =
                    new Xamarin.Forms.Command<string>((Gp) => TargetGroupToggle(Gp)));
            }
        }

        private void TargetGroupToggle(string group)
        {
        }
    }
}
