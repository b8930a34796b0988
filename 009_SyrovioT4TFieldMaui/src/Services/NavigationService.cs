/*
 * Handles page and popup navigation. It creates each target through the dependency injection
 * container and can pass a parameter to a binding context that implements IPageNavigation. It then
 * places the page on whatever navigation container the application's main page currently is.
 * Pushes and pops go to the Detail NavigationPage when the main page is a FlyoutPage, or to the
 * main page itself when that is a NavigationPage. GoToHomeAsync replaces the whole main page with
 * a new MainFlyoutPage. The last popup shown is kept in a field so ClosePopupAsync can close it
 * without the caller holding a reference.
 */
using CommunityToolkit.Maui.Views;
using Acr.UserDialogs;
using LocalizationResourceManager.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Pages;

namespace Syrovio.T4TField.Maui.Services
{
    public class NavigationService : INavigationService
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly IUserDialogs _userDialogs;
        private readonly IInfoUtils _infoUtils;
        private readonly IPreferences _settings;
        private readonly ILocalizationResourceManager _resourceManager;

        /// <summary>
        /// Only the most recently shown popup is tracked. Showing a second one overwrites this
        /// field, so ClosePopupAsync reaches only the latest.
        /// </summary>
        private Popup? _currentPopup;

        public NavigationService(IServiceProvider serviceProvider, IUserDialogs userDialogs, IPreferences settings, ILocalizationResourceManager resourceManager, IInfoUtils infoUtils)
        {
            _serviceProvider = serviceProvider;
            _userDialogs = userDialogs;
            _settings = settings;
            _resourceManager = resourceManager;
            _infoUtils = infoUtils;
        }

        public async Task NavigateToPageAsync(Type pageType, object? parameter = null, bool hasBackButton = true)
        {
            // ActivatorUtilities fills constructor arguments from the container, so pageType
            // itself need not be registered. A type that does not produce a Page fails the pattern
            // and raises ArgumentException.
            if (ActivatorUtilities.CreateInstance(_serviceProvider, pageType) is not Page newPage)
            {
                throw new ArgumentException($"Page not found: {pageType}");
            }

            // The parameter is applied only when one is given and the binding context, checked
            // right after construction, implements IPageNavigation. Otherwise it is silently
            // dropped.
            if (parameter != null)
            {
                if (newPage.BindingContext is IPageNavigation page)
                {
                    page.ApplyPageParameters(parameter);
                }
            }

            // Only false changes anything here. True leaves the NavigationPage default back button
            // in place.
            if (hasBackButton == false)
            {
                NavigationPage.SetHasBackButton(newPage, false);
            }

            // The flyout layout is checked first, so the page is pushed inside the detail area and
            // the flyout around it stays in place.
            if (Application.Current?.MainPage is FlyoutPage flyoutPage && flyoutPage.Detail is NavigationPage navigationPage)
            {
                await navigationPage.PushAsync(newPage);
            }
            else
            {
                if (Application.Current?.MainPage is NavigationPage device)
                {
                    await device.PushAsync(newPage);
                }
                else
                {
                    // With no navigation container, the new page becomes the root of a fresh
                    // NavigationPage, and the previous main page is replaced.
                    Application.Current!.MainPage = new NavigationPage(newPage);
                }
            }
        }

        /// <summary>
        /// Pops from the same containers that NavigateToPageAsync pushes onto, and does nothing for
        /// any other main page. Unlike ClosePageAsync, it checks neither the modal stack nor the
        /// stack depth first.
        /// </summary>
        public async Task NavigateBackAsync()
        {
            var rootPage = Application.Current?.MainPage;

            if (rootPage is NavigationPage navigationPage)
            {
                await navigationPage.PopAsync();
            }
            else if (rootPage is FlyoutPage flyoutPage &&
                     flyoutPage.Detail is NavigationPage detailNavPage)
            {
                await detailNavPage.PopAsync();
            }
        }

        public async Task GoToHomeAsync()
        {
            // The page is built directly, not through the container, so this service and the
            // injected dependencies are passed in by hand.
            MainFlyoutPage page = new MainFlyoutPage(this, _userDialogs, _settings, _resourceManager, _infoUtils);
            Application.Current!.MainPage = page;

            await Task.CompletedTask;
        }

        public async Task ShowPopupAsync(Type popupType, object? parameter = null)
        {
            if (ActivatorUtilities.CreateInstance(_serviceProvider, popupType) is not Popup popup)
            {
                throw new ArgumentException($"Popup not found: {popupType}");
            }

            if (parameter != null)
            {
                 if (popup.BindingContext is IPageNavigation page)
                {
                    page.ApplyPageParameters(parameter);
                }           
            }

            // The popup is stored before the await so ClosePopupAsync can reach it while it is
            // still open.
            _currentPopup = popup;
            await Application.Current!.MainPage!.ShowPopupAsync(popup);
        }

        public async Task ClosePopupAsync()
        {
            // With no tracked popup this is a no-op. Clearing the field stops a repeated call from
            // closing the same popup again.
            _currentPopup?.Close();
            _currentPopup = null;
            await Task.CompletedTask;
        }

        /// <summary>
        /// A modal page is dismissed before the navigation stack is touched. A pop happens only
        /// when more than one page is stacked, so the root stays. For example, a stack of Home and
        /// Details pops Details, while Home alone is left as it is.
        /// </summary>
        public async Task ClosePageAsync()
        {
            var rootPage = Application.Current?.MainPage;

            if (rootPage is NavigationPage navigationPage)
            {
                if (navigationPage.Navigation.ModalStack.Count > 0)
                {
                    await navigationPage.Navigation.PopModalAsync();
                }
                else if (navigationPage.Navigation.NavigationStack.Count > 1)
                {
                    await navigationPage.Navigation.PopAsync();
                }
            }
            else if (rootPage is FlyoutPage flyoutPage &&
                     flyoutPage.Detail is NavigationPage detailNavPage)
            {
                if (detailNavPage.Navigation.ModalStack.Count > 0)
                {
                    await detailNavPage.Navigation.PopModalAsync();
                }
                else if (detailNavPage.Navigation.NavigationStack.Count > 1)
                {
                    await detailNavPage.Navigation.PopAsync();
                }
            }
            else if (rootPage is Shell shell)
            {
                if (shell.Navigation.ModalStack.Count > 0)
                {
                    await shell.Navigation.PopModalAsync();
                }
                else if (shell.Navigation.NavigationStack.Count > 1)
                {
                    await shell.Navigation.PopAsync();
                }
            }
            else
            {
                // Fallback, falls keine der obigen Konstellationen zutrifft
                if (rootPage?.Navigation.ModalStack.Count > 0)
                {
                    await rootPage.Navigation.PopModalAsync();
                }
                else if (rootPage?.Navigation.NavigationStack.Count > 1)
                {
                    await rootPage.Navigation.PopAsync();
                }
            }
        }
    }
}
