namespace Syrovio.T4TField.Maui.Pages.TemplateSelectors
{
    /// <summary>
    ///  Provides the selection, which header of the main admin page should be shown inside the Carousel
    /// </summary>
    public enum HeaderCarousel
    {
        /// <summary>
        /// Header of main admin page which contains the Astro mode and Dim mode selection view
        /// </summary>
        AstroMode
    }
}
