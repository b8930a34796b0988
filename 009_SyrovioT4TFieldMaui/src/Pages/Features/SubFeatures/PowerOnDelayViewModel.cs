/*
 * Backs the power-on delay settings screen. Three properties mirror the feature's enabled flag,
 * hold-on level and hold-on time, and each setter writes its value straight through to the
 * IPowerOnDelayFeature before raising change notification. The constructor seeds those properties
 * from the feature and reads its lock state. Two relay commands open a popup carrying the current
 * values, the matching min/max limits and the ValueChanged command. The popup reports edits back
 * through that command to OnValueChanged, which routes them into the matching property.
 */
using Acr.UserDialogs;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LocalizationResourceManager.Maui;

using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Resources;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.KeyService.Contracts;

using System.Windows.Input;

using static Syrovio.T4TField.Maui.Pages.Features.SubFeatures.PowerOnDelayViewModel;

namespace Syrovio.T4TField.Maui.Pages.Features.SubFeatures;

public partial class PowerOnDelayViewModel : BaseFeatureViewModel
{
    #region Fields

    /// <summary>
    /// Shared target of all three property setters, so it must be assigned before any of them runs.
    /// </summary>
    IPowerOnDelayFeature _powerOnDelayFeature;
    private bool enabled;
    private int dimLevel;
    private int dimTime;
    private readonly INavigationService _navigationService;

    private readonly IUserDialogs _userDialogs;
    #endregion

    #region Properties
    public bool Enabled
    {
        get => enabled;
        set
        {
            enabled = value;
            // The feature keeps the flag as an integer: true is stored as 1 and false as 0.
            // Notification is raised even when the value did not change.
            _powerOnDelayFeature.PowerOnEnabled = value ? 1 : 0;
            OnPropertyChanged(nameof(Enabled));
        }
    }

    public int DimLevel
    {
        get => dimLevel;

        set
        {
            dimLevel = value;
            _powerOnDelayFeature.HoldOnLevel = value;
            OnPropertyChanged(nameof(DimLevel));
        }
    }

    public int DimTime
    {
        get => dimTime;
        set
        {
            dimTime = value;
            _powerOnDelayFeature.HoldOnTime = value;
            OnPropertyChanged(nameof(DimTime));
        }
    }

    public ICommand ValueChanged { get; set; }

    public bool EnableFeature { get; }
    #endregion

    #region Constructors

    public PowerOnDelayViewModel(IKeyService keyService, IPowerOnDelayFeature powerOnDelayFeature, IUserDialogs userDialogs, INavigationService navigationService) : base(keyService)
    {
        Title = new LocalizedString(() => AppResources.PowerOnDelay ?? "");
        _powerOnDelayFeature = powerOnDelayFeature;
        _navigationService = navigationService;
        _userDialogs = userDialogs;
        IFeature feature = powerOnDelayFeature;
        IsEnabled = feature.Info.IsEnabled;
        // Only a Master lock turns editing off; any other lock value leaves EnableFeature true.
        EnableFeature = feature.Info.Lock != ProtectionLock.Master;

        if (!EnableFeature)
        {
            // The alert runs on a background task that the constructor does not await, so
            // construction finishes without waiting for the dialog to close.
            Task.Run(async () =>
            {
                await userDialogs.AlertAsync(AppResources.F_ConstantLumenDisableMessage);
            });
        }

        ValueChanged = new Command<KeyValuePair<int, int>>(OnValueChanged);

        Lock = feature.Info.Lock;

        // These assignments go through the setters, so they also write the values just read back
        // into the feature. They need the feature field assigned first, or the setters would
        // dereference null.
        Enabled = powerOnDelayFeature.PowerOnEnabled == 1;
        DimLevel = (int)powerOnDelayFeature.HoldOnLevel;
        DimTime = (int)powerOnDelayFeature.HoldOnTime;
    }
    #endregion

    #region Methods

    [RelayCommand]
    private async Task OnSetTime(string itemSelected)
    {
        // Does nothing while the feature is disabled. The popup gets both current values but only
        // the hold-on time limits, since it edits time here.
        if (IsEnabled)
        {
            SetPowerOnDelayParameter parameter = new(true)
            {
                ParameteryType = ParameteryType.Time,
                TimeValue = (int)_powerOnDelayFeature.HoldOnTime,
                DimLevelValue = (int)_powerOnDelayFeature.HoldOnLevel,
                MaxValue = (int)_powerOnDelayFeature.HoldOnTimeMax,
                MinValue = (int)_powerOnDelayFeature.HoldOnTimeMin,
                UpdateValueCommand = ValueChanged
            };

            await _navigationService.ShowPopupAsync(typeof(PowerOnDelayPopupView), parameter);
        }
    }

    [RelayCommand]
    private async Task OnSetLevel(string itemSelected)
    {
        // Same flow as the time command, but bounded by the hold-on level limits and tagged as a
        // dim-level edit.
        if (IsEnabled)
        {
            SetPowerOnDelayParameter parameter = new(true)
            {
                ParameteryType = ParameteryType.DimLevel,
                TimeValue = (int)_powerOnDelayFeature.HoldOnTime,
                DimLevelValue = (int)_powerOnDelayFeature.HoldOnLevel,
                MaxValue = (int)_powerOnDelayFeature.HoldOnLevelMax,
                MinValue = (int)_powerOnDelayFeature.HoldOnLevelMin,
                UpdateValueCommand = ValueChanged
            };

            await _navigationService.ShowPopupAsync(typeof(PowerOnDelayPopupView), parameter);
        }
    }
    /// <summary>
    /// A key equal to ParameteryType.DimLevel updates DimLevel, and key 2 updates DimTime. Any
    /// other key leaves both unchanged. Either update reaches the feature through the property
    /// setter.
    /// </summary>
    private void OnValueChanged(KeyValuePair<int, int> property)
    {
        switch (property.Key)
        {
            case (int)ParameteryType.DimLevel:
                DimLevel = property.Value;
                break;
            case 2:
                DimTime = property.Value;
                break;
        }
    }

    #endregion

    #region Inner Classes

    /// <summary>
    /// Popup input built with isModal true. It carries both current values, the range for the value
    /// being edited, and the command used to send the new value back.
    /// </summary>
    public class SetPowerOnDelayParameter : BaseViewModelParameter
    {
        public SetPowerOnDelayParameter(bool isModal) : base(isModal)
        {
        }
        public ParameteryType ParameteryType { get; set; }
        public int DimLevelValue { get; set; }
        public int TimeValue { get; set; }
        public int MaxValue { get; set; }
        public int MinValue { get; set; }
        public ICommand UpdateValueCommand { get; set; }
    }
    #endregion

    #region enum
    public enum ParameteryType
    {
        Time,
        DimLevel
    }
    #endregion
}
