/*
 * One row of a list screen: a name, a description and an icon, a selection mark, and the two
 * actions the owning list hands in, one for selecting the row (when selecting is allowed) and
 * one for tapping it. Rows of the same list share the owner's actions.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.Common
{
    public class ListItemViewModel : INotifyPropertyChanged
    {
        private string _name;
        private string _description;
        private string _itemIconSource;
        private bool _isSelected;
        private bool _isSelectingAllowed = true;
        private ICommand _clickItemCommand;

        public ListItemViewModel(Action<ListItemViewModel> selectItemAction = null, Action<ListItemViewModel> clickItemAction = null)
        {
            SelectItemAction = selectItemAction;
            ClickItemAction = clickItemAction;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Action<ListItemViewModel> SelectItemAction { get; set; }

        public Action<ListItemViewModel> ClickItemAction { get; set; }

        public virtual string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public virtual string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public string ItemIconSource
        {
            get => _itemIconSource;
            set => SetProperty(ref _itemIconSource, value);
        }

        public bool IsSelectingAllowed
        {
            get => _isSelectingAllowed;
            set => SetProperty(ref _isSelectingAllowed, value);
        }

        /// <summary>
        /// Setting it (a tap on the row's check mark) flips the mark, then tells the owner through
        /// its select action.
        /// </summary>
        public virtual bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value == _isSelected || !IsSelectingAllowed)
                {
                    return;
                }
                SetSelected(value);
                SelectItemAction?.Invoke(this);
            }
        }

        public void SetSelected(bool isSelected = true)
        {
            if (_isSelected == isSelected)
            {
                return;
            }
            _isSelected = isSelected;
            RaisePropertyChanged(nameof(IsSelected));
        }

        /// <summary>
        /// Every binding of the row reads its value anew.
        /// </summary>
        public void RaiseAllPropertiesChanged()
        {
            RaisePropertyChanged(string.Empty);
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value))
            {
                return false;
            }
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        public ICommand ClickItemCommand => _clickItemCommand ?? (_clickItemCommand = new Command(() => ClickItemAction?.Invoke(this)));
    }
}
