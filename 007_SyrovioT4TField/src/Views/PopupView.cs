/*
 * Rg.Plugins.Popup page exposing a settable, untyped MvvmCross view model and data context, so
 * MvvmCross can treat it as a view.
 */
using MvvmCross.ViewModels;
using MvvmCross.Base;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using MvvmCross.Views;

namespace Syrovio.T4TField.Views
{
   public class PopupView : PopupPage, IMvxView, IMvxDataConsumer
   {
        public IMvxViewModel ViewModel { get; set; }

        public object DataContext { get; set; }

        

        public PopupView()
        {

        }
    }

   
}
