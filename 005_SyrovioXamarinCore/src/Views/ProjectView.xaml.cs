/*
 * Code-behind for a Xamarin.Forms view whose layout is declared in XAML; the constructor only
 * loads that markup.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Syrovio.Xamarin.Core.Controls;
using Syrovio.Xamarin.Core.Converters;
using Syrovio.Xamarin.Core.Controls.Cells;
using Syrovio.Xamarin.Core.Views.Common;
using Syrovio.Xamarin.Core.Resources;


namespace Syrovio.Xamarin.Core.Views
{
    public partial class ProjectView : BaseView
    {
        public ProjectView()
        {
            // Named XAML elements stay null until this runs, so any later constructor code must
            // follow it.
            InitializeComponent();
        }
    }
}
