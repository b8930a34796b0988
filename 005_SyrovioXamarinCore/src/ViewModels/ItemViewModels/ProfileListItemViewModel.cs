/*
 * Holds one profile entry for a list: a configuration with a display name and description fixed at
 * construction. It carries a selection flag that notifies bound views when set, and a preset
 * marker that does not notify.
 */
using Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration;
using Prism.Mvvm;

namespace Syrovio.Xamarin.Core.ViewModels.ItemViewModels
{
    /// <summary>
    /// ViewModel for profile list items
    /// </summary>
    public class ProfileListItemViewModel : BindableBase
    {
        private bool _isSelected;

        /// <summary>
        /// The name and description default to empty strings, not null, when omitted.
        /// </summary>
        public ProfileListItemViewModel(Configuration configuration, string name = "", string description = "")
        {
            Name = name;
            Description = description;
            Configuration = configuration;          
        }
        
        public string Name { get; private set; }

        public string Description { get; private set; }

        public Configuration Configuration { get; private set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }
        public bool IsPreset { get; set; }
    }
}
