using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using LocalizationResourceManager.Maui;

namespace Syrovio.T4TField.Maui.Controls
{
    /// <summary>
    /// Data of a tile button (StackLayoutButton): icon, label, state and the command it runs.
    /// </summary>
    public partial class ImageButton : ObservableObject
    {
        [ObservableProperty]
        private string iconLink;

        [ObservableProperty]
        private string selectedIconLink;

        [ObservableProperty]
        private LocalizedString label;

        [ObservableProperty]
        private bool isEnabled = true;

        [ObservableProperty]
        private bool isSelected;

        [ObservableProperty]
        private ICommand childCommand;

        /// <summary>
        /// Tells the view that every property may have changed.
        /// </summary>
        public void OnAllPropertiesChanged()
        {
            OnPropertyChanged(string.Empty);
        }
    }
}
