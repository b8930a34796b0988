/*
 * Code-behind for a XAML-defined view that derives from BaseView and adds no logic of its own.
 */
using Xamarin.Forms;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.ViewModels;
using Syrovio.Xamarin.Core.Controls;
using Syrovio.Xamarin.Core.Controls.Cells;
using MvvmCross.Core.ViewModels;
using Xamarin.Forms.Xaml;
using Syrovio.Xamarin.Core.Views.Common;

namespace Syrovio.Xamarin.Core.Views
{
    public partial class ProjectsListView : BaseView
    {
        public ProjectsListView()
        {
            // Builds the controls declared in the paired XAML file; without this call the view
            // stays empty.
            InitializeComponent();
        }
    }
}
