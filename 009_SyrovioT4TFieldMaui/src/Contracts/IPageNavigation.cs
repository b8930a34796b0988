namespace Syrovio.T4TField.Maui.Contracts
{
    /// <summary>
    /// Implemented by view models that take a parameter when their page or popup is opened.
    /// </summary>
    public interface IPageNavigation
    {
        /// <summary>
        /// Hands the navigation parameter to the view model.
        /// </summary>
        /// <param name="parameter">The parameter given to the navigation service</param>
        void ApplyPageParameters(object parameter);
    }
}
