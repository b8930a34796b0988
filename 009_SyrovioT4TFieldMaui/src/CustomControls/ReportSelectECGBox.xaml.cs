/*
 * Code-behind for a XAML control; its constructor only loads the markup-defined UI.
 */
namespace Syrovio.T4TField.Maui.CustomControls
{
    /// <summary>
    /// xaml代码
    /// </summary>
    public partial class ReportSelectECGBox
    {
        public ReportSelectECGBox()
        {
            InitializeComponent();
        }
    }
}
