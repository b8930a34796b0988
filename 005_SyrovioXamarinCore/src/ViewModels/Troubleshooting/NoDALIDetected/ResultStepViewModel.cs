/*
 * Final wizard step that shows a result message, ends the wizard through EndWizardCommand, and
 * optionally offers sending an email through a caller-supplied action.
 */
using System;
using System.Windows.Input;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels.Troubleshooting.NoDALIDetected
{
    [Permission(AppType.Control)]
    public class ResultStepViewModel : BaseStepViewModel
    {
        private Action<ResultStepViewModel> _sendEmailAction;
        private ICommand _endWizardCommand;
        private ICommand _sendEmailCommand;

        public ResultStepViewModel(ILocalizationService localizationService, Action<ResultStepViewModel> sendEmailAction = null)
            : base(localizationService)
        {
            Title = AppResources.ResultStepTitle;
            SendEmailAction = sendEmailAction;
            DescriptionMessage = AppResources.ResultStepDescMessage;
        }

        /// <summary>
        /// The setter raises ShowSendEmail, so replacing the action after construction updates the
        /// email button's visibility.
        /// </summary>
        public Action<ResultStepViewModel> SendEmailAction
        {
            get { return _sendEmailAction; }
            set
            {
                _sendEmailAction = value;
                RaisePropertyChanged(() => ShowSendEmail);
            }
        }

        /// <summary>
        /// The action receives this step; with no action set, the null-conditional call makes the
        /// command do nothing.
        /// </summary>
        public ICommand SendEmailCommand => 
            _sendEmailCommand ?? (_sendEmailCommand = new Command(() => SendEmailAction?.Invoke(this)));

        /// <summary>
        /// False when the constructor's default null argument is used.
        /// </summary>
        public bool ShowSendEmail => SendEmailAction != null;

        public ICommand EndWizardCommand => 
            _endWizardCommand ?? (_endWizardCommand = new Command(TerminateStep));
    }
}
