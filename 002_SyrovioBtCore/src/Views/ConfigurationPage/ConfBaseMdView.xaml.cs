/*
 * A Xamarin.Forms content view whose layout is defined in compiled XAML; its constructor does
 * nothing but load that markup.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.Bt.Core.Converters;
using Syrovio.Bt.Core.Views.Common.Controls;
using Syrovio.Bt.Core.Views.Common.Controls.Cells;
using Syrovio.Bt.Core.Resources;

namespace Syrovio.Bt.Core.Views.ConfigurationPage
{
   [XamlCompilation(XamlCompilationOptions.Compile)]
   public partial class ConfBaseMdView : ContentView
   {
      public ConfBaseMdView()
      {
         // Builds the view's child elements from the XAML, so named elements stay null until this
         // call returns.
         InitializeComponent();
      }
   }
}
