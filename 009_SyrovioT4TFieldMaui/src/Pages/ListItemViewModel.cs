using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Syrovio.T4TField.Maui.Pages
{
    /// <summary>
    /// Base of the rows of a selectable list: name, description, selection and a click.
    /// Selecting a row through IsSelected tells the owner; SetSelected changes it quietly.
    /// </summary>
    public class ListItemViewModel : ObservableObject
    {
        private readonly Action<ListItemViewModel> _selectItemAction;
        private string _name;
        private string _description;
        private bool _hasArrow;
        private bool _isSelected;

        public ListItemViewModel(Action<ListItemViewModel> selectItemAction, Action<ListItemViewModel> clickItemAction)
        {
            _selectItemAction = selectItemAction;
            ClickItemCommand = new Command(() => clickItemAction?.Invoke(this));
        }

        public ICommand ClickItemCommand { get; }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public bool HasArrow
        {
            get => _hasArrow;
            set => SetProperty(ref _hasArrow, value);
        }

        /// <summary>
        /// Gets or sets whether the row is selected; a change tells the owner through its select action.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (SetProperty(ref _isSelected, value))
                {
                    _selectItemAction?.Invoke(this);
                }
            }
        }

        /// <summary>
        /// Sets the selection without telling the owner.
        /// </summary>
        public void SetSelected(bool isSelected)
        {
            SetProperty(ref _isSelected, isSelected, nameof(IsSelected));
        }

        public void SetHasArrow(bool hasArrow)
        {
            HasArrow = hasArrow;
        }
    }
}
