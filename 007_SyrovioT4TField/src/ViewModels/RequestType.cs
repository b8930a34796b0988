namespace Syrovio.T4TField.ViewModels
{
    /// <summary>
    /// Provides the way a new page will be presented
    /// </summary>
    public enum RequestType
    {
        /// <summary>
        /// New page will be set as root page.
        /// </summary>
        Root,

        /// <summary>
        /// New page will be set as modal page.
        /// </summary>
        Modal,

        Popup,

        /// <summary>
        /// Old page will be removed and a new page will be set as root page.
        /// </summary>
        Clean,

        /// <summary>
        /// Old page will only be overlapped... doesnt works correctly.
        /// </summary>
        None,

        PreAppStart,

        /// <summary>
        /// New page will be set to MasterDetail, doesnt works correctly.
        /// </summary>
        MasterDetail,

        /// <summary>
        /// New page will be set before the current page in the page stack.
        /// </summary>
        PageBefore,
    }
}
