namespace Syrovio.T4TField.Maui.Controls
{
    /// <summary>
    /// A date picker bound to a date (Date and Format are the picker's own bindable members); the
    /// Android renderer only styles it.
    /// </summary>
    public class BindableDataPicker : DatePicker
    {
    }
}
