/*
 * Declares a TableView subclass carrying a settable parameter object whose only content is a Name
 * string.
 */
using MR.Gestures;
using Syrovio.Xamarin.Core.Resources;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels.HomeTabViewModels
{
    public class SelectConfigurationTableView:global::Xamarin.Forms.TableView
    {
        public SelectConfigurationViewModelParameter Parameter { get; set; }
    }

    public class SelectConfigurationViewModelParameter
    {
        public string Name { get; set; }
    }
}
