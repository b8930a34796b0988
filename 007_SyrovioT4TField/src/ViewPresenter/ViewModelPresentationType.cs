namespace Syrovio.T4TField.ViewPresenter
{
    /// <summary>
    /// The presentation type of a ViewModel
    /// </summary>
    public enum ViewModelPresentationType
    {
        /// <summary>
        /// Allow all instances of a ViewModel in the backstack
        /// </summary>
        AllowMultipleInstances,

        /// <summary>
        /// Replace the ViewModel on top of the backstack
        /// </summary>
        AllowSingleInstanceOnTop,
    }
}
