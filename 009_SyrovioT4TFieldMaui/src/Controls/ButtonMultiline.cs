namespace Syrovio.T4TField.Maui.Controls
{
    /// <summary>
    /// A button whose text may wrap over several lines (its Android renderer sets the wrapping).
    /// </summary>
    public class ButtonMultiline : Button
    {
    }
}
