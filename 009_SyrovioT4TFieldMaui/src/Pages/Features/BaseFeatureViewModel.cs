/*
 * Base view model for feature pages that derives a single IsEditable flag from other bound state.
 * The constructor seeds IsMasterPasswordProtected from the key service. The setters of IsEnabled,
 * IsMasterPasswordProtected and Lock each raise change notifications for their own property and
 * for IsEditable, so bindings on IsEditable refresh whenever any of them changes.
 */
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.KeyService.Contracts;

namespace Syrovio.T4TField.Maui.Pages.Features;

public class BaseFeatureViewModel : BaseViewModel
{
    public BaseFeatureViewModel(IKeyService keyService)
    {
        IsMasterPasswordProtected = keyService.IsDevicePasswordProtected;
    }

    public bool _isEnabled { get; set; }
    public bool IsEnabled
    {
        get => _isEnabled;
        set
        {
            _isEnabled = value;
            OnPropertyChanged(nameof(IsEnabled));
            OnPropertyChanged(nameof(IsEditable));
        }
    }

    public bool _isMasterPasswordProtected { get; set; }
    public bool IsMasterPasswordProtected
    {
        get => _isMasterPasswordProtected;
        set
        {
            _isMasterPasswordProtected = value;
            OnPropertyChanged(nameof(IsMasterPasswordProtected));
            OnPropertyChanged(nameof(IsEditable));
        }
    }

    public ProtectionLock _lock { get; set; }
    public ProtectionLock Lock
    {
        get => _lock;
        set
        {
            _lock = value;
            OnPropertyChanged(nameof(Lock));
            OnPropertyChanged(nameof(IsEditable));
        }
    }

    public bool IsEditable
    {
        get
        {
            // Editable only when enabled and not under the Master lock; for example, IsEnabled
            // true with Lock set to Master yields false.
            if (IsEnabled && Lock != ProtectionLock.Master)
            {
                return true;
            }

            return false;
        }
    }
}
