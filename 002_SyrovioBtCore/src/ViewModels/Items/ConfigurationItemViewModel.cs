/*
 * A list item that shows a stored configuration, taking its name and description from the
 * configuration and its icon from the configuration type.
 */
using System;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Bt.Core.Converters;
using Syrovio.Bt.Core.ViewModels.Common;

namespace Syrovio.Bt.Core.ViewModels.Items
{
    public class ConfigurationItemViewModel : ListItemViewModel
    {
        public ConfigurationItemViewModel(Configuration configuration, Action<ListItemViewModel> selectItemAction, Action<ListItemViewModel> clickItemAction)
            : base(selectItemAction, clickItemAction)
        {
            Configuration = configuration;
            // The value converter is called directly with null for its extra arguments. Its result
            // is cast to string, so it must return a string here.
            ItemIconSource = (string)new ConfigurationTypeToImageValueConverter().Convert(Configuration.Type, null, null, null);
        }

        public Configuration Configuration { get; }
        public override string Name => Configuration.Name;
        public override string Description => Configuration.Description;
    }
}
