namespace Syrovio.T4TField.Maui.Controls
{
    /// <summary>
    /// A picker bound to a list: ItemsSource, SelectedItem, SelectedIndex and ItemDisplayBinding are
    /// the picker's own bindable members; the Android renderer only styles it.
    /// </summary>
    public class BindablePicker : Picker
    {
    }
}
