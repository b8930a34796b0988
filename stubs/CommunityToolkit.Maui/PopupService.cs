// Stand-in for CommunityToolkit.Maui (PopupService): builds the popup registered for a view model and shows it.
using System;
using System.Collections.Generic;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui
{
    /// <summary>Shows popups by their view model, through the registrations of <see cref="ServiceCollectionExtensions.AddTransientPopup{TPopupView, TPopupViewModel}"/>.</summary>
    public class PopupService : IPopupService
    {
        internal static readonly Dictionary<Type, Type> ViewModelToView = new Dictionary<Type, Type>();

        private readonly IServiceProvider serviceProvider;

        public PopupService(IServiceProvider serviceProvider) => this.serviceProvider = serviceProvider;

        public void ShowPopup<TViewModel>(Action<TViewModel> onPresenting) where TViewModel : class
        {
            if (!ViewModelToView.TryGetValue(typeof(TViewModel), out var viewType))
            {
                throw new InvalidOperationException($"No popup is registered for {typeof(TViewModel)}");
            }

            var popup = (Popup)this.serviceProvider.GetRequiredService(viewType);
            // A popup whose BindingContext is not the view model gets one from the container here,
            // whereas the toolkit's PopupService throws InvalidOperationException.
            if (popup.BindingContext is not TViewModel viewModel)
            {
                viewModel = this.serviceProvider.GetRequiredService<TViewModel>();
                popup.BindingContext = viewModel;
            }

            onPresenting?.Invoke(viewModel);
            var page = Application.Current?.MainPage;
            _ = page.ShowPopupAsync(popup);
        }
    }
}
