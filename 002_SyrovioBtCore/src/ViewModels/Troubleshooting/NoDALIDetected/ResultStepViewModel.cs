/*
 * Final wizard step that shows the diagnosis text written by the wizard. It offers two commands:
 * ending the wizard through TerminateStep, and an optional send-email action that receives this
 * step.
 */
using System;
using System.Windows.Input;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.Troubleshooting.NoDALIDetected
{
    [Permission(AppType.Control)]
    public class ResultStepViewModel : BaseStepViewModel
    {

        private Action<ResultStepViewModel> _sendEmailAction;
        private ICommand _endWizardCommand;
        private ICommand _sendEmailCommand;


        public ResultStepViewModel(ILocalizationService localizationService, Action<ResultStepViewModel> sendEmailAction = null) : base(localizationService)
        {
            SendEmailAction = sendEmailAction;
            DescriptionMessage = AppResources.ResultStepDescMessage;
            Title = AppResources.ResultStepTitle;
        }

        public Action<ResultStepViewModel> SendEmailAction
        {
            get => _sendEmailAction;
            set
            {
                // ShowSendEmail is derived from this value, so it is re-notified; setting null
                // makes it false.
                _sendEmailAction = value;
                RaisePropertyChanged(nameof(ShowSendEmail));
            }
        }

        /// <summary>
        /// With no action set, the command runs and does nothing instead of throwing.
        /// </summary>
        public ICommand SendEmailCommand => _sendEmailCommand =
            _sendEmailCommand ?? new Command(() => { _sendEmailAction?.Invoke(this); });

        public bool ShowSendEmail => SendEmailAction != null;

        public ICommand EndWizardCommand => _endWizardCommand = _endWizardCommand ?? new Command(TerminateStep);
    }
}
