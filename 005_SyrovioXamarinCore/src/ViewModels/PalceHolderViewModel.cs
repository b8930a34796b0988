/*
 * Holds no state and exposes one fixed string through Text, carrying a Permission attribute for
 * AppType.Control; its constructor does nothing.
 */
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.ControllerCommunication.Managers;
using Syrovio.Xamarin.Core.Controllers.Library.Graphql;
using Syrovio.Xamarin.Core.Models.App;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Syrovio.Xamarin.Core.ViewModels.Common.CommandHandling;
using Syrovio.Xamarin.Core.ViewModels.ItemViewModels;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels
{
    [Permission(AppType.Control)]
    public class PalceHolderViewModel : ConnectionBaseViewModel
    {
        public PalceHolderViewModel()
        {
            
        }

        /// <summary>
        /// Returns the same literal on every read and never raises a change.
        /// </summary>
        public string Text
        {
            get { return "View 2"; }
        }
       
    }
}
