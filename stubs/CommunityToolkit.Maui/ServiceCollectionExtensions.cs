// Stand-in for CommunityToolkit.Maui (AddTransientPopup, UseMauiCommunityToolkit).
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui
{
    /// <summary>Registers popups with their view models.</summary>
    public static class ServiceCollectionExtensions
    {
        /// <summary>Registers <typeparamref name="TPopupView"/> and <typeparamref name="TPopupViewModel"/> as transient, and the view as the popup of the view model.</summary>
        public static IServiceCollection AddTransientPopup<TPopupView, TPopupViewModel>(this IServiceCollection services)
            where TPopupView : Popup
            where TPopupViewModel : class
        {
            PopupService.ViewModelToView[typeof(TPopupViewModel)] = typeof(TPopupView);
            services.AddTransient<TPopupView>();
            services.AddTransient<TPopupViewModel>();
            return services;
        }
    }

    /// <summary>Turns the toolkit on for an app.</summary>
    public static class AppBuilderExtensions
    {
        /// <summary>Registers the toolkit's services (<see cref="IPopupService"/>).</summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder)
        {
            builder.Services.AddSingleton<IPopupService, PopupService>();
            return builder;
        }
    }
}
