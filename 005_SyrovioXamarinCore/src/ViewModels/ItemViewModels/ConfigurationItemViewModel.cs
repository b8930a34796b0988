/*
 * Wraps a saved configuration as a selectable, clickable list row: the select and click actions go
 * to the base list item, the row's name and description are read live from the configuration, and
 * its icon is chosen once from the configuration type.
 */
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Converters;
using System;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Xamarin.Core.ViewModels.Common;

namespace Syrovio.Xamarin.Core.ViewModels.ItemViewModels
{
    /// <summary>
    /// ViewModel for configuration list items
    /// </summary>
    public class ConfigurationItemViewModel : ListItemViewModel
    {
        public ConfigurationItemViewModel(Configuration configuration, Action<ListItemViewModel> selectItemAction, Action<ListItemViewModel> clickItemAction) : base(selectItemAction, clickItemAction)
        {
            Configuration = configuration;

            // The converter is called directly, so no culture or parameter is needed. The icon is
            // fixed at construction and does not follow later type changes.
            ItemIconSource = (string)new ConfigurationTypeToImageValueConverter().Convert(Configuration.Type, null, null, null);
        }

        public Configuration Configuration { get; }

        public override string Name => Configuration.Name;

        public override string Description => Configuration.Description;
    }
}
