/*
 * Defines a TableView subclass that carries a parameter object holding a configuration name.
 */
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.ViewModels.Common;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.HomeTabs
{
    public class SelectConfigurationTableView : TableView
    {
        public SelectConfigurationViewModelParameter Parameter { get; set; }
    }

    public class SelectConfigurationViewModelParameter
    {
        public string Name { get; set; }
    }
}
