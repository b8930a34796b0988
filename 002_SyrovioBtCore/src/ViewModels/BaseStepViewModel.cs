/*
 * Base class for one step of a multi-step flow, exposing bindable title, description, busy and
 * skip-button state. A step reports that it has ended by invoking WhenCompleteAction with itself.
 * This happens when a subclass calls TerminateStep or when the skip command runs, which first
 * marks the step as Skipped. OnCleanUp drops the callback, so a finished step no longer reaches
 * its owner.
 */
using System;
using System.Windows.Input;
using Syrovio.Bt.Core.Contracts;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels
{
    public abstract class BaseStepViewModel : BindableBase
    {
        private readonly ILocalizationService _localizationService;
        private bool _isBusy;
        private bool _showSkipButton;
        private string? _descriptionMessage;
        private string? _title;
        private ICommand? _skipStepCommand;

        protected BaseStepViewModel(ILocalizationService localizationService)
        {
            _localizationService = localizationService;
            Skipped = false;
        }

        /// <summary>
        /// When this steps complete
        /// </summary>
        public Action<BaseStepViewModel>? WhenCompleteAction { get; set; }


        public virtual bool IsBusy
        {
            get => _isBusy;
            // Changing the busy state makes the skip command re-check CanExecute, because skipping
            // is enabled only while the step is busy.
            set { _isBusy = value; RaisePropertyChanged(nameof(IsBusy)); (_skipStepCommand as Command)?.ChangeCanExecute(); }
        }

        public string? Title
        {
            get => _title;
            protected set { _title = value; RaisePropertyChanged(nameof(Title)); }
        }

        public string? DescriptionMessage
        {
            get => _descriptionMessage;
            set { _descriptionMessage = value; RaisePropertyChanged(nameof(DescriptionMessage)); }
        }

        public bool Skipped { get; protected set; }

        public bool ShowSkipButton
        {
            get => _showSkipButton;
            protected set { _showSkipButton = value; RaisePropertyChanged(nameof(ShowSkipButton)); }
        }

        #region Commands

        public ICommand SkipStepCommand => 
            _skipStepCommand ??= new Command(() => { Skipped = true; TerminateStep(); }, CanExecuteSkipStepCommand);
        private bool CanExecuteSkipStepCommand()
        {
            return IsBusy;
        }

        protected void TerminateStep()
        {
            
            WhenCompleteAction?.Invoke(this);
        }
        #endregion

        public virtual void OnCleanUp()
        {
            // With the callback cleared, a later TerminateStep does nothing.
            WhenCompleteAction = null;
        }

        public string GetHtml()
        {
            // Builds a heading and a paragraph from the current title and description; a null
            // value becomes empty text in the concatenation.
            return "<h2>" + Title + "</h2><p>" + DescriptionMessage + "</p>";
        }
    }
}
