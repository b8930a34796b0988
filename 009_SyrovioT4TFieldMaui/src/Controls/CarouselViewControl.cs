namespace Syrovio.T4TField.Maui.Controls
{
    /// <summary>
    /// The feature carousel: the package's carousel under the app's control namespace.
    /// </summary>
    public class CarouselViewControl : CarouselView.Maui.CarouselViewControl
    {
    }
}
