using CommunityToolkit.Mvvm.ComponentModel;
using LocalizationResourceManager.Maui;

namespace Syrovio.T4TField.Maui.Pages
{
    /// <summary>
    /// Base of the app's view models: a title, change notification and the steps of a page's life
    /// (BaseView calls Start, Resumed, Suspended and Cleanup).
    /// </summary>
    public class BaseViewModel : ObservableObject
    {
        private LocalizedString _title;

        /// <summary>
        /// Gets or sets the title of the page.
        /// </summary>
        public LocalizedString Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// Tells the view that every property may have changed.
        /// </summary>
        public void OnAllPropertiesChanged()
        {
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Called when the page is shown for the first time.
        /// </summary>
        public virtual void Start()
        {
        }

        /// <summary>
        /// Called after Start, once the page has been shown for the first time.
        /// </summary>
        public virtual void Loaded()
        {
        }

        /// <summary>
        /// Called each time the page is shown.
        /// </summary>
        public virtual void Resumed()
        {
        }

        /// <summary>
        /// Called each time the page is hidden.
        /// </summary>
        public virtual void Suspended()
        {
        }

        /// <summary>
        /// Called when the view model is closed.
        /// </summary>
        public virtual void Close()
        {
        }

        /// <summary>
        /// Called when the page has left the navigation stack: releases handlers and subscriptions.
        /// </summary>
        public virtual Task Cleanup()
        {
            return Task.CompletedTask;
        }
    }
}
