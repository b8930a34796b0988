/*
 * Represents one selectable language in a picker. The culture supplies the native display name and
 * a flag icon name, and the selection flag sets the row's colours. Each setter also raises change
 * events for the properties derived from it, so their bindings refresh.
 */
using System.ComponentModel;
using System.Globalization;

namespace Syrovio.T4TField.Maui.Models;

public class Language : INotifyPropertyChanged
{
    private CultureInfo _cultureInfo;
    private bool _isSelected;

    /// <summary>
    /// For culture de-DE this yields "flag_de-DE".
    /// </summary>
    public string Icon => "flag_" + CultureInfo.Name;
    public string Name => CultureInfo.NativeName;
    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            // Setting an equal value raises no events, which avoids needless UI refreshes.
            if (_isSelected != value)
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
                OnPropertyChanged(nameof(BackgroundColor));
                OnPropertyChanged(nameof(TextColor));
            }
        }
    }

    public CultureInfo CultureInfo
    {
        get => _cultureInfo;
        set
        {
            if (_cultureInfo != value)
            {
                _cultureInfo = value;
                OnPropertyChanged(nameof(CultureInfo));
                OnPropertyChanged(nameof(Name));
                OnPropertyChanged(nameof(Icon));
            }
        }
    }

    public Color BackgroundColor => IsSelected ? Styles.SyrovioColor : Styles.White;
    /// <summary>
    /// Selected rows get white text on SyrovioColor, and unselected rows get black text on white.
    /// </summary>
    public Color TextColor => !IsSelected ? Styles.BlackColor : Styles.White;

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
