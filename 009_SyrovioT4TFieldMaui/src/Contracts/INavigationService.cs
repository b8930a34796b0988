namespace Syrovio.T4TField.Maui.Contracts
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Opens and closes the app's pages and popups.
    /// </summary>
    public interface INavigationService
    {
        /// <summary>
        /// Builds the page of the given type, hands it the parameter and shows it.
        /// </summary>
        /// <param name="pageType">The type of the page</param>
        /// <param name="parameter">The parameter for a view model that implements IPageNavigation</param>
        /// <param name="hasBackButton">Whether the page shows a back button</param>
        Task NavigateToPageAsync(Type pageType, object? parameter = null, bool hasBackButton = true);

        /// <summary>
        /// Goes back to the previous page.
        /// </summary>
        Task NavigateBackAsync();

        /// <summary>
        /// Shows the home page again.
        /// </summary>
        Task GoToHomeAsync();

        /// <summary>
        /// Builds the popup of the given type, hands it the parameter and shows it.
        /// </summary>
        /// <param name="popupType">The type of the popup</param>
        /// <param name="parameter">The parameter for a view model that implements IPageNavigation</param>
        Task ShowPopupAsync(Type popupType, object? parameter = null);

        /// <summary>
        /// Closes the popup shown last.
        /// </summary>
        Task ClosePopupAsync();

        /// <summary>
        /// Closes the current page, a modal one first.
        /// </summary>
        Task ClosePageAsync();
    }
}
