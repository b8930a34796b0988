/*
 * Code-behind for a XAML view derived from BaseView; its constructor only loads the markup.
 */
using System.Diagnostics.CodeAnalysis;
using Syrovio.Xamarin.Core.Controls;
using Syrovio.Xamarin.Core.Controls.Cells;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Views.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Xamarin.Core.Views
{
    public partial class SelectControllerView : BaseView
    {

        public SelectControllerView()
        {
            // Builds the controls declared in the XAML, so any named element is null until this
            // call has run.
            InitializeComponent ();
        }
    }
}
