/*
 * Abstract base for the configuration wizard steps, exposing bindable title, description, busy and
 * skip state. A step finishes by calling TerminateStep, which hands the step to the
 * WhenCompleteAction set by its owner. OnCleanUp drops that callback, and GetHtml renders the
 * title and description as an HTML fragment.
 */
using System;
using System.Windows.Input;
using Syrovio.Xamarin.Core.Common.Contracts;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels.ConfigurationWizard
{
    public abstract class BaseStepViewModel : BindableBase
    {
        private readonly ILocalizationService _localizationService;
        private bool _isBusy;
        private bool _showSkipButton;
        private string _descriptionMessage;
        private string _title;
        private ICommand _skipStepCommand;

        protected BaseStepViewModel(ILocalizationService localizationService)
        {
            _localizationService = localizationService;
            Skipped = false;
        }

        public Action<BaseStepViewModel> WhenCompleteAction { get; set; }

        public virtual bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        public string Title
        {
            get { return _title; }
            protected set
            {
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        public string DescriptionMessage
        {
            get { return _descriptionMessage; }
            set
            {
                _descriptionMessage = value;
                RaisePropertyChanged(nameof(DescriptionMessage));
            }
        }

        public bool Skipped { get; protected set; }

        public bool ShowSkipButton
        {
            get { return _showSkipButton; }
            protected set
            {
                _showSkipButton = value;
                RaisePropertyChanged(nameof(ShowSkipButton));
            }
        }

        /// <summary>
        /// Created on first use. The command can execute only while IsBusy is true.
        /// </summary>
        public ICommand SkipStepCommand => _skipStepCommand ?? (_skipStepCommand = new Command(TerminateStep, CanExecuteSkipStepCommand));
        private bool CanExecuteSkipStepCommand()
        {
            return IsBusy;
        }

        protected void TerminateStep()
        {
            // Passes this step to the owner's callback. Once OnCleanUp has run, the callback is
            // null and nothing happens.
            WhenCompleteAction?.Invoke(this);
        }

        public virtual void OnCleanUp()
        {
            WhenCompleteAction = null;
        }

        public string GetHtml()
        {
            // A null Title or DescriptionMessage becomes empty text in the interpolated string.
            return $"<h2>{Title}</h2><p>{DescriptionMessage}</p>";
        }
    }
}
