// Stand-in for LocalizationResourceManager.Maui (UseLocalizationResourceManager).
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace LocalizationResourceManager.Maui
{
    /// <summary>Turns the resource manager on for an app.</summary>
    public static class AppBuilderExtensions
    {
        /// <summary>Lets <paramref name="settings"/> add the resources and registers the manager as <see cref="ILocalizationResourceManager"/>.</summary>
        public static MauiAppBuilder UseLocalizationResourceManager(this MauiAppBuilder builder, Action<ILocalizationSettings> settings)
        {
            settings?.Invoke(LocalizationResourceManager.Current);
            builder.Services.AddSingleton<ILocalizationResourceManager>(LocalizationResourceManager.Current);
            return builder;
        }
    }
}
