/*
 * Shows the localized privacy agreement and closes when the user confirms reading it. Start picks
 * one of two HTML resources depending on whether the user app is running, loads the text for the
 * current language and notifies the bound view.
 */
using MvvmCross.Logging;
using MvvmCross.Plugin.Email;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using System;
using System.Windows.Input;
using Syrovio.Bt.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.Info
{
    [Permission(AppType.Control)]
    public class PrivacyAgreementViewModel : ConnectionBaseViewModel
    {
        private string _privacyAgreement;
        private ICommand _iReadCommand;

        public PrivacyAgreementViewModel()
        {
            Title = AppResources.PrivacyAgreement;
        }

        public override void Start()
        {
            base.Start();
            try
            {
                //localize privacy agreement content
                string path = Syrovio.IsUserApp ? typeof(AppResources).Namespace + "." + "PrivacyAgreement_control.html" : typeof(AppResources).Namespace + "." + "PrivacyAgreement_config.html";
                string text = ResourceUtils.GetLocalizedResourceContent(LocalizationService, path);
                _privacyAgreement = text;
                // Raised here because the text only becomes available after construction, and
                // bindings would otherwise keep the empty value.
                RaisePropertyChanged(nameof(PrivacyAgreement));
            }
            catch (Exception e)
            {
                // Failures are only traced, leaving PrivacyAgreement null.
                MvxLogger.Trace(e.Message);
            }
        }

        public string PrivacyAgreement => _privacyAgreement;
        /// <summary>
        /// False whenever no ClassParameter was passed.
        /// </summary>
        public bool IsModal => ClassParameter != null && ClassParameter.IsModal;

        /// <summary>
        /// The command is created on first use and reused afterwards; confirming calls Cancel to
        /// close the view.
        /// </summary>
        public ICommand IReadCommand => _iReadCommand ?? (_iReadCommand = new Command(IRead));

        private void IRead()
        {
            Cancel();
        }
    }
}
