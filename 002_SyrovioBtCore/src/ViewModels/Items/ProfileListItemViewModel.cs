/*
 * A bindable entry for a configuration in a profile list. It holds a name and a description that
 * both default to empty, plus a selection flag that notifies the UI. IsPreset is a plain property
 * and raises no change.
 */
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Prism.Mvvm;

namespace Syrovio.Bt.Core.ViewModels.Items
{
    public class ProfileListItemViewModel : BindableBase
    {
        private bool _isSelected;

        public ProfileListItemViewModel(Configuration configuration, string name = "", string description ="")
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
                RaisePropertyChanged();
            }
        }

        public bool IsPreset { get; set; }
    }
}
