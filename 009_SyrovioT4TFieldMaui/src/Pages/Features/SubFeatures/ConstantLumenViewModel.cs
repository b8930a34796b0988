/*
 * Backs an editor for a constant-lumen profile of eight time and adjustment-level steps, plus one
 * lamp run-time counter, and reads and writes through the injected feature objects. The
 * constructor reads the current configuration to choose the tag mode and the counter source. It
 * then fills the step properties either directly from the feature or, for NFC3 tags, by decoding
 * packed duty-cycle bytes with CalculateNFC3CLOTime and CalculateNFC3CLOLevel. The generated
 * commands open ConstantLumenPopupView with a SetConstantLumenParameter, and the popup reports
 * edits back through UpdateValue into OnUpdateValue, which routes keys 2–18 to the property
 * setters. Those setters write to the feature only outside NFC3 mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using LocalizationResourceManager.Maui;
using Syrovio.T4TField.Maui.Resources;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;

namespace Syrovio.T4TField.Maui.Pages.Features.SubFeatures;


public partial class ConstantLumenViewModel : BaseFeatureViewModel
{
    private readonly INavigationService _navigationService;
    /// <summary>
    /// Source of the step values and the Enable flag; in NFC3 mode Time1–Time8 hold packed
    /// duty-cycle low bytes and DutyCycleHB1_8 holds two extra level bits per step.
    /// </summary>
    public IConstantLumenFeature ConstantLumenFeature { get; }

    public ILampOperatingTimeFeature LampOperatingTimeFeature { get; }

    /// <summary>
    /// Maps a percentage level from 51 to 100 to a 6-bit code from 1 to 63, the reverse of
    /// CalculateNFC3CLOLevel; for example, code 25 decodes to 70 and the table maps 70 back to 25.
    /// </summary>
    public Dictionary<int, int> lookUpTable = new Dictionary<int, int>();

    /// <summary>
    /// Configured IntMaxValue of the lamp operation counter, scaled down by 60000 like the counter
    /// itself.
    /// </summary>
    private readonly long MaxOperatingTimeValue;

    /// <summary>
    /// Value shown for the active counter source: the operating time when the lamp operation
    /// counter exists, otherwise the on-time counter divided by 3600000.
    /// </summary>
    private long _LPOTValue;
    /// <summary>
    /// Lamp operation counter divided by 60000; OperatingTimeValue multiplies by 60000 again when
    /// writing it back.
    /// </summary>
    private long operatingTimeValue;
    /// <summary>
    /// The constructor stores the decoded raw counter here, and the OnTimeResettableCounter setter
    /// stores its argument times 3600000, so this field always holds the unscaled value that
    /// setMonitoringData206 writes.
    /// </summary>
    private long onTimeResettableCounter;

    /// <summary>
    /// Stays true unless the constructor finds that the decoded on-time counter divides to exactly
    /// 1193.
    /// </summary>
    private bool onTimeDefaultValue = true;
    private bool _isLPOTAvailable = false;

    
    /// <summary>
    /// True only when the configuration string is exactly "1"; the value is forwarded unchanged to
    /// every step popup.
    /// </summary>
    private bool CLOZigzag { get; }

    /// <summary>
    /// When set, every time and level value is decoded from, or compared against, the packed
    /// duty-cycle fields instead of the plain feature properties.
    /// </summary>
    private bool IsNFC3Tag { get; }
    private bool IsNFC1Tag { get; }
    /// <summary>
    /// When both properties exist, the lamp operation counter wins, both here in the constructor
    /// and in OnSetOperatingTimeOrOneTime.
    /// </summary>
    private bool isLampOperatingActive { get; }
    private bool isOnTimeResettable { get; }

    /// <summary>
    /// Configuration flags must be set before anything below reads IsNFC3Tag, because the Time and
    /// AdjustmentLevel setters check it when deciding whether to write to the feature.
    /// </summary>
    public ConstantLumenViewModel(IConstantLumenFeature constantLumenFeature,
                                  ILampOperatingTimeFeature lampOperatingTimeFeature,
                                  TFTBackend.KeyService.Contracts.IKeyService keyService,
                                  Acr.UserDialogs.IUserDialogs userDialogs,
                                  Syrovio.TFTBackend.ConfigurationService.Contracts.IConfigurationService configurationService,
                                  INavigationService navigationService) : base(keyService)
    {
        _navigationService = navigationService;
        Title = new LocalizedString(() => AppResources.F_Report_CostantLumen ?? "");
        IFeature feature = constantLumenFeature;
        ConstantLumenFeature = constantLumenFeature;
        LampOperatingTimeFeature = lampOperatingTimeFeature;
        TFTBackend.ConfigurationService.Contracts.IConfiguration configuration = configurationService.GetCurrentConfiguration();
        CLOZigzag = configuration.CLOZigzag == "1";
        IsNFC3Tag = configuration.InterfaceTypes.Contains("NFC3");
        IsNFC1Tag = configuration.InterfaceTypes.Contains("NFC");
        // Each counter source is detected only by the presence of its property key in the
        // configuration dictionary.
        isLampOperatingActive = configuration.PropertyDictonary.Keys.ToList().Contains("Info-0:LampOperationCounter");
        isOnTimeResettable = configuration.PropertyDictonary.Keys.ToList().Contains("ValData206-0:MonitoringDataContent");

        if(isLampOperatingActive)
        {
            isLPOTAvailable = true;
            MaxOperatingTimeValue = (long)(configuration.PropertyDictonary["Info-0:LampOperationCounter"].IntMaxValue / 60000);

            // Assigns the backing field directly so that the counter is not written back to the
            // feature during construction.
            operatingTimeValue = (long)(LampOperatingTimeFeature.LampOperationCounter / 60000);
            LPOTValue = operatingTimeValue;
        }
        else if (isOnTimeResettable)
        {
            isLPOTAvailable = true;
            // The four bytes at offset 6 of the monitoring array go into the low half of an 8-byte
            // buffer. After reversal, BitConverter (little-endian on common platforms) reads them
            // as a big-endian 32-bit value with zero upper bytes.
            byte[] arrayOnTimeResettable = new byte[8];
            Array.Copy(LampOperatingTimeFeature.OneTimeResettableMonitoring._arrayProgrammingValue, 6, arrayOnTimeResettable, 4, 4);
            Array.Reverse(arrayOnTimeResettable);
            onTimeResettableCounter = (long)BitConverter.ToUInt64(arrayOnTimeResettable, 0);
            // Integer division truncates; a raw counter of 7,200,000 shows as 2.
            LPOTValue = onTimeResettableCounter / 3600000;

            if (LPOTValue == 1193)
            {
                OnTimeDefaultValue = false;
            }
        }
        else
        {
            isLPOTAvailable = false;
        }

        // In NFC3 mode the feature counts as enabled whenever any field differs from the pattern
        // DisableNFC3 writes, not by reading the Enable flag.
        if (IsNFC3Tag)
        {
            IsEnabled = ValidateNFC3DefaultValues();
        }
        else
        {
            IsEnabled = constantLumenFeature.Enable == 1;
        }
        
        // A Master lock makes the feature read-only for this view model.
        EnableFeature = feature.Info.Lock != TFTBackend.DataModel.Feature.Contracts.ProtectionLock.Master;

        if(!EnableFeature)
        {
            // The alert runs on a background task that the constructor does not await, so
            // construction finishes before the dialog closes.
            Task.Run(async () =>
            {
                await userDialogs.AlertAsync(AppResources.F_ConstantLumenDisableMessage);
                return;
            });
        }
        
        Lock = feature.Info.Lock;
        
        // Time1 has no backing field, so only Time2–Time8 are cached here; Time1 is decoded on
        // every read.
        Time2 = IsNFC3Tag ? CalculateNFC3CLOTime((int)ConstantLumenFeature.Time2) : (int)ConstantLumenFeature.Time2;
        Time3 = IsNFC3Tag ? CalculateNFC3CLOTime((int)ConstantLumenFeature.Time3) : (int)ConstantLumenFeature.Time3;
        Time4 = IsNFC3Tag ? CalculateNFC3CLOTime((int)ConstantLumenFeature.Time4) : (int)ConstantLumenFeature.Time4;
        Time5 = IsNFC3Tag ? CalculateNFC3CLOTime((int)ConstantLumenFeature.Time5) : (int)ConstantLumenFeature.Time5;
        Time6 = IsNFC3Tag ? CalculateNFC3CLOTime((int)ConstantLumenFeature.Time6) : (int)ConstantLumenFeature.Time6;
        Time7 = IsNFC3Tag ? CalculateNFC3CLOTime((int)ConstantLumenFeature.Time7) : (int)ConstantLumenFeature.Time7;
        Time8 = IsNFC3Tag ? CalculateNFC3CLOTime((int)ConstantLumenFeature.Time8) : (int)ConstantLumenFeature.Time8;

        // Levels use the same low byte as the matching time, taking the high nibble from it and
        // two extra bits from DutyCycleHB1_8 selected by the step index.
        AdjustmentLevel1 = IsNFC3Tag ? CalculateNFC3CLOLevel((int)ConstantLumenFeature.Time1, (int)ConstantLumenFeature.DutyCycleHB1_8, 1) : (int)ConstantLumenFeature.AdjustmentLevel1;
        AdjustmentLevel2 = IsNFC3Tag ? CalculateNFC3CLOLevel((int)ConstantLumenFeature.Time2, (int)ConstantLumenFeature.DutyCycleHB1_8, 2) : (int)ConstantLumenFeature.AdjustmentLevel2;
        AdjustmentLevel3 = IsNFC3Tag ? CalculateNFC3CLOLevel((int)ConstantLumenFeature.Time3, (int)ConstantLumenFeature.DutyCycleHB1_8, 3) : (int)ConstantLumenFeature.AdjustmentLevel3;
        AdjustmentLevel4 = IsNFC3Tag ? CalculateNFC3CLOLevel((int)ConstantLumenFeature.Time4, (int)ConstantLumenFeature.DutyCycleHB1_8, 4) : (int)ConstantLumenFeature.AdjustmentLevel4;
        AdjustmentLevel5 = IsNFC3Tag ? CalculateNFC3CLOLevel((int)ConstantLumenFeature.Time5, (int)ConstantLumenFeature.DutyCycleHB1_8, 5) : (int)ConstantLumenFeature.AdjustmentLevel5;
        AdjustmentLevel6 = IsNFC3Tag ? CalculateNFC3CLOLevel((int)ConstantLumenFeature.Time6, (int)ConstantLumenFeature.DutyCycleHB1_8, 6) : (int)ConstantLumenFeature.AdjustmentLevel6;
        AdjustmentLevel7 = IsNFC3Tag ? CalculateNFC3CLOLevel((int)ConstantLumenFeature.Time7, (int)ConstantLumenFeature.DutyCycleHB1_8, 7) : (int)ConstantLumenFeature.AdjustmentLevel7;
        AdjustmentLevel8 = IsNFC3Tag ? CalculateNFC3CLOLevel((int)ConstantLumenFeature.Time8, (int)ConstantLumenFeature.DutyCycleHB1_8, 8) : (int)ConstantLumenFeature.AdjustmentLevel8;
        // Fills the table that CalculateDutyCycleLB reads through LUTable; nothing in the
        // constructor reads it.
        initLookUpTable();
        // Created last and handed to every popup, so every popup edit arrives at OnUpdateValue.
        UpdateValue = new Command<KeyValuePair<int, int>>(OnUpdateValue);
    }

    public ICommand UpdateValue { get; set; }

    /// <summary>
    /// Opens the counter popup with the current counter value, scaled down, as both the selected
    /// item and the default, and picks the popup mode from the active counter source.
    /// </summary>
    [RelayCommand]
    private async void OnSetOperatingTimeOrOneTime(string itemSelected)
    {
        int value = int.Parse(itemSelected);
        ParameteryType type;
        if (isLampOperatingActive)
        {
            value = (int)(LampOperatingTimeFeature.LampOperationCounter / 60000);
            type = ParameteryType.OperatingTime;
        }
        else
        {
            // The OnTimeResettableCounter getter returns the unscaled counter, so it is divided by
            // 3600000 here to match the shown units.
            value = (int)(OnTimeResettableCounter / 3600000);
            type = ParameteryType.OnTimeResetable;
        }

        var parameter = new SetConstantLumenParameter(isModal: true)
        {
            ItemSelected = value,
            ParameteryType = type,
            DefaultValue = value,
            MaxValue = 279,
            UpdateValueCommand = UpdateValue,
        };
        await _navigationService.ShowPopupAsync(typeof(ConstantLumenPopupView), parameter);
    }

    /// <summary>
    /// Step numbers run from 1 to 8. A step opens a popup only while the feature is enabled; steps
    /// other than 1 also need their Times entry to differ from 255, and any other input leaves the
    /// command without effect.
    /// </summary>
    [RelayCommand]
    private async void OnSetTime(string itemSelected)
    {
        int value = int.Parse(itemSelected);
        
        if (IsEnabled && value != 1 && ConstantLumenFeature.Times[value - 1] != 255)
        {
            // PreviousValue and NextValue come from the neighbouring keys of
            // RetrieveNFC3PopupValue; for step 2, these are Time1 and Time3.
            var parameter = new SetConstantLumenParameter(isModal: true)
            {
                ItemSelected = value,
                ParameteryType = ParameteryType.Time,
                TimeValues = ConstantLumenFeature.Times,
                AdjustmentLevelValues = ConstantLumenFeature.AdjustmentLevels,
                DefaultValue = IsNFC3Tag ? RetrieveNFC3PopupValue(value) : (int)ConstantLumenFeature.Times[value - 1],
                MaxValue = (int)ConstantLumenFeature.TimesMax[value],
                UpdateValueCommand = UpdateValue,
                CLOZigzag = CLOZigzag,
                NFC1 = IsNFC1Tag,
                NFC3 = IsNFC3Tag,
                PreviousValue = RetrieveNFC3PopupValue(value - 1),
                NextValue = RetrieveNFC3PopupValue(value + 1)
            };
            await _navigationService.ShowPopupAsync(typeof(ConstantLumenPopupView), parameter);
        }
        else if (IsEnabled && value == 1)
        {
            // Step 1 gets fixed zeros for its default and previous value, because it has no
            // predecessor and its time is never edited through OnUpdateValue.
            var parameter = new SetConstantLumenParameter(isModal: true)
            {
                ItemSelected = value,
                ParameteryType = ParameteryType.Time,
                TimeValues = ConstantLumenFeature.Times,
                AdjustmentLevelValues = ConstantLumenFeature.AdjustmentLevels,
                DefaultValue = 0,
                MaxValue = (int)ConstantLumenFeature.TimesMax[value],
                UpdateValueCommand = UpdateValue,
                CLOZigzag = CLOZigzag,
                NFC1 = IsNFC1Tag,
                NFC3 = IsNFC3Tag,
                PreviousValue = 0,
                NextValue = RetrieveNFC3PopupValue(value + 1),
            };
            await _navigationService.ShowPopupAsync(typeof(ConstantLumenPopupView), parameter);
        }
    }

    /// <summary>
    /// Adjustment steps share the 1–8 numbering but map to keys 9–16 in RetrieveNFC3PopupValue and
    /// OnUpdateValue, hence the offset of 8.
    /// </summary>
    [RelayCommand]
    private async void OnSetAdjustmentLevel(string itemSelected)
    {
        int value = int.Parse(itemSelected);

        if (IsEnabled && value != 1 && ConstantLumenFeature.Times[value] != 255)
        {
            // In NFC3 mode the maximum is fixed at 100, the top of the range that
            // CalculateNFC3CLOLevel produces; otherwise it comes from AdjustmentLevelsMax.
            var parameter = new SetConstantLumenParameter(isModal: true)
            {
                ItemSelected = value,
                ParameteryType = ParameteryType.AdjustmentLevel,
                AdjustmentLevelValues = ConstantLumenFeature.AdjustmentLevels,
                DefaultValue = IsNFC3Tag ? RetrieveNFC3PopupValue(value + 8) : (int)ConstantLumenFeature.AdjustmentLevels[value - 1],
                MaxValue = IsNFC3Tag ? 100 : (int)ConstantLumenFeature.AdjustmentLevelsMax[value],
                UpdateValueCommand = UpdateValue,
                CLOZigzag = CLOZigzag,
                NFC1 = IsNFC1Tag,
                NFC3 = IsNFC3Tag,
                PreviousValue = RetrieveNFC3PopupValue(value + 7),
                NextValue = RetrieveNFC3PopupValue(value + 9)
            };
            await _navigationService.ShowPopupAsync(typeof(ConstantLumenPopupView), parameter);
        }
        else if (IsEnabled && value == 1)
        {
            // Level 1 opens with a fixed default and previous value of 70 instead of the stored
            // level.
            var parameter = new SetConstantLumenParameter(isModal: true)
            {
                ItemSelected = value,
                ParameteryType = ParameteryType.AdjustmentLevel,
                AdjustmentLevelValues = ConstantLumenFeature.AdjustmentLevels,
                DefaultValue = 70,
                MaxValue = IsNFC3Tag ? 100 : (int)ConstantLumenFeature.AdjustmentLevelsMax[value],
                UpdateValueCommand = UpdateValue,
                CLOZigzag = CLOZigzag,
                NFC1 = IsNFC1Tag,
                NFC3 = IsNFC3Tag,
                PreviousValue = 70,
                NextValue = RetrieveNFC3PopupValue(value + 9),
            };
            await _navigationService.ShowPopupAsync(typeof(ConstantLumenPopupView), parameter);
        }
    }

    /// <summary>
    /// Receives the popup's key/value pair and routes it to one setter. Keys 2–8 are Time2–Time8,
    /// 9–16 are the eight levels, 17 is the operating time and 18 is the on-time counter.
    /// </summary>
    private void OnUpdateValue(KeyValuePair<int, int> property)
    {
        switch (property.Key)
        {
            case 2:
                Time2 = property.Value;
                break;
            case 3:
                Time3 = property.Value;
                break;
            case 4:
                Time4 = property.Value;
                break;
            case 5:
                Time5 = property.Value;
                break;
            case 6:
                Time6 = property.Value;
                break;
            case 7:
                Time7 = property.Value;
                break;
            case 8:
                Time8 = property.Value;
                break;
            case 9:
                AdjustmentLevel1 = property.Value;
                break;
            case 10:
                AdjustmentLevel2 = property.Value;
                break;
            case 11:
                AdjustmentLevel3 = property.Value;
                break;
            case 12:
                AdjustmentLevel4 = property.Value;
                break;
            case 13:
                AdjustmentLevel5 = property.Value;
                break;
            case 14:
                AdjustmentLevel6 = property.Value;
                break;
            case 15:
                AdjustmentLevel7 = property.Value;
                break;
            case 16:
                AdjustmentLevel8 = property.Value;
                break;
            case 17:
                OperatingTimeValue = property.Value;
                break;
            case 18:
                OnTimeResettableCounter = property.Value;
                break;
            // Time1 has no setter, so edits to step 1 are dropped.
            case 1:
                break;
            default:
                // Any key outside 1–18 throws, and because this runs inside the command callback,
                // the exception reaches the caller of the command.
                throw new Exception("Item Selected Error");
        }
    }

    /// <summary>
    /// Read-side counterpart of OnUpdateValue with the same 1–16 key numbering, used to fill popup
    /// defaults and neighbour values.
    /// </summary>
    private int RetrieveNFC3PopupValue(int index)
    {
        switch (index)
        {
            case 1:
                return Time1;
            case 2:
                return Time2;
            case 3:
                return Time3;
            case 4:
                return Time4;
            case 5:
                return Time5;
            case 6:
                return Time6;
            case 7:
                return Time7;
            case 8:
                return Time8;
            case 9:
                return AdjustmentLevel1;
            case 10:
                return AdjustmentLevel2;
            case 11:
                return AdjustmentLevel3;
            case 12:
                return AdjustmentLevel4;
            case 13:
                return AdjustmentLevel5;
            case 14:
                return AdjustmentLevel6;
            case 15:
                return AdjustmentLevel7;
            case 16:
                return AdjustmentLevel8;
            default:
                // Keys 0 and 17, which the callers reach at the ends of the step ranges, yield 0.
                return 0;
        }
    }

    /// <summary>
    /// Returns false only when every field equals what DisableNFC3 writes; a change to any one
    /// field counts as enabled.
    /// </summary>
    public bool ValidateNFC3DefaultValues()
    {
        return ConstantLumenFeature.DutyCycleHB1_8 != 65535
            || ConstantLumenFeature.Time1 != 240
            || ConstantLumenFeature.Time2 != 241
            || ConstantLumenFeature.Time3 != 242
            || ConstantLumenFeature.Time4 != 243
            || ConstantLumenFeature.Time5 != 244
            || ConstantLumenFeature.Time6 != 245
            || ConstantLumenFeature.Time7 != 246
            || ConstantLumenFeature.Time8 != 247;
    }

    /// <summary>
    /// Writes the pattern that ValidateNFC3DefaultValues treats as disabled; changing any value
    /// here would stop that check from matching.
    /// </summary>
    public void DisableNFC3()
    {
        ConstantLumenFeature.DutyCycleHB1_8 = 65535;
        ConstantLumenFeature.Time1 = 240;
        ConstantLumenFeature.Time2 = 241;
        ConstantLumenFeature.Time3 = 242;
        ConstantLumenFeature.Time4 = 243;
        ConstantLumenFeature.Time5 = 244;
        ConstantLumenFeature.Time6 = 245;
        ConstantLumenFeature.Time7 = 246;
        ConstantLumenFeature.Time8 = 247;
    }

    /// <summary>
    /// The picker is hidden for NFC1 tags.
    /// </summary>
    public bool ShowPicker => !IsNFC1Tag;

    public bool EnableFeature { get; }
    /// <summary>
    /// In NFC3 mode, reads are based on the packed fields rather than on the Enable flag, even
    /// though the setter still writes that flag.
    /// </summary>
    public bool Enable
    {
        get
        {
            if(IsNFC3Tag)
            {
                return ValidateNFC3DefaultValues();
            }
            return ConstantLumenFeature.Enable == 1;
        }
        set
        {
            ConstantLumenFeature.Enable = value ? 1 : 0;

            if(IsNFC3Tag)
            {
                // Changing Time1 away from 240 is enough to make ValidateNFC3DefaultValues return
                // true, so that enabling sticks.
                if(value)
                {
                    ConstantLumenFeature.Time1 = 241;
                }
                else
                {
                    DisableNFC3();
                }
            }

            IsEnabled = value;
            // Raises change notices for every property, so bindings refresh the Enable state and
            // any step values changed by DisableNFC3.
            OnAllPropertiesChanged();
        }
    }

    /// <summary>
    /// Decodes the low nibble as a multiple of 8.192 and rounds it; a nibble of 5 gives 40.96,
    /// which becomes 41, and the maximum nibble of 15 gives 123.
    /// </summary>
    private int CalculateNFC3CLOTime(long dutyCycleLB)
    {
        return (int)Math.Round((dutyCycleLB & 0xF) * 8192.0 / 1000.0);
    }

    /// <summary>
    /// Builds a 6-bit code from the high nibble of the low byte (bits 0–3) and two bits of
    /// DutyCycleHB1_8 (bits 4–5), then scales it to a percentage from 51 to 100.
    /// </summary>
    private int CalculateNFC3CLOLevel(long dutyCycleLB, long dutyCycleHB1_8, int index)
    {
        ulong level = (ulong)(dutyCycleLB & 0xF0) >> 4;   // get the 4 bits after the point repesenting the intensity, shift to the right side (0-15)
        ulong intensity = 0;

        // Each case moves its two-bit pair of DutyCycleHB1_8 into bits 4–5; for step 4, bits 6–7
        // are masked and shifted right by 2. An index outside 1–8 leaves those bits zero.
        switch(index)
        {
            case 1:
                intensity = (ulong)(dutyCycleHB1_8 & 0b00000011);
                intensity <<= 4;
                break;
            case 2:
                intensity = (ulong)(dutyCycleHB1_8 & 0b00001100);
                intensity <<= 2;
                break;
            case 3:
                intensity = (ulong)(dutyCycleHB1_8 & 0b00110000);
                break;
            case 4:
                intensity = (ulong)(dutyCycleHB1_8 & 0b11000000);
                intensity >>= 2;
                break;
            case 5:
                intensity = (ulong)(dutyCycleHB1_8 & 0b1100000000);
                intensity >>= 4;
                break;
            case 6:
                intensity = (ulong)(dutyCycleHB1_8 & 0b110000000000);
                intensity >>= 6;
                break;
            case 7:
                intensity = (ulong)(dutyCycleHB1_8 & 0b11000000000000);
                intensity >>= 8;
                break;
            case 8:
                intensity = (ulong)(dutyCycleHB1_8 & 0b1100000000000000);
                intensity >>= 10;
                break;
        }

        level = level | intensity;
        // Integer math maps the code 0–63 into a range from 50 to 99 before the final plus one;
        // code 25 gives 89 * 100 / 128 = 69, which returns as 70.
        level = ((level + 64) * 100) / 128;
        return (int)(level + 1);
    }


    /// <summary>
    /// Encodes one packed low byte: the time goes in the low nibble and the low four bits of the
    /// level code go in the high nibble. The code's top two bits are not written by this method.
    /// </summary>
    public int CalculateDutyCycleLB(int level, double timeNotRounded)
    {
        // Times above 15 * 8.192 = 122.88 saturate the time nibble at 15; for example, 200 gives
        // 0xF.
        if (timeNotRounded * 1000 > (8192.0 * 0xF))
        {
            return 0xF | ((byte)(((LUTable(level) & 15) << 4)));
        }
        else
        {
            // The time is truncated here rather than rounded as in CalculateNFC3CLOTime; time 41
            // with level 70 gives nibble 5 and code 25, whose low bits are 9, so the byte is 0x95.
            return (int)(byte)(timeNotRounded * 1000 / 8192) | ((byte)(((LUTable(level) & 15) << 4)));
        }
    }

    /// <summary>
    /// Clears the table first so that the Add calls cannot throw on duplicate keys if the method
    /// runs again.
    /// </summary>
    private void initLookUpTable()
    {
        lookUpTable.Clear();

        lookUpTable.Add(51, 1);
        lookUpTable.Add(52, 2);
        lookUpTable.Add(53, 3);
        lookUpTable.Add(54, 5);
        lookUpTable.Add(55, 6);
        lookUpTable.Add(56, 7);
        lookUpTable.Add(57, 8);
        lookUpTable.Add(58, 10);
        lookUpTable.Add(59, 11);
        lookUpTable.Add(60, 12);
        lookUpTable.Add(61, 14);
        lookUpTable.Add(62, 15);
        lookUpTable.Add(63, 16);
        lookUpTable.Add(64, 17);
        lookUpTable.Add(65, 19);
        lookUpTable.Add(66, 20);
        lookUpTable.Add(67, 21);
        lookUpTable.Add(68, 23);
        lookUpTable.Add(69, 24);
        lookUpTable.Add(70, 25);
        lookUpTable.Add(71, 26);
        lookUpTable.Add(72, 28);
        lookUpTable.Add(73, 29);
        lookUpTable.Add(74, 30);
        lookUpTable.Add(75, 31);
        lookUpTable.Add(76, 33);
        lookUpTable.Add(77, 34);
        lookUpTable.Add(78, 35);
        lookUpTable.Add(79, 37);
        lookUpTable.Add(80, 38);
        lookUpTable.Add(81, 39);
        lookUpTable.Add(82, 40);
        lookUpTable.Add(83, 42);
        lookUpTable.Add(84, 43);
        lookUpTable.Add(85, 44);
        lookUpTable.Add(86, 46);
        lookUpTable.Add(87, 47);
        lookUpTable.Add(88, 48);
        lookUpTable.Add(89, 49);
        lookUpTable.Add(90, 51);
        lookUpTable.Add(91, 52);
        lookUpTable.Add(92, 53);
        lookUpTable.Add(93, 55);
        lookUpTable.Add(94, 56);
        lookUpTable.Add(95, 57);
        lookUpTable.Add(96, 58);
        lookUpTable.Add(97, 60);
        lookUpTable.Add(98, 61);
        lookUpTable.Add(99, 62);
        lookUpTable.Add(100, 63);
    }

    /// <summary>
    /// Clamping keeps the key within 51–100, every value of which initLookUpTable adds, so the
    /// lookup finds a code for any input once the table is filled.
    /// </summary>
    public int LUTable(int level)
    {
        if (level > 100)
        {
            level = 100;
        }
        if (level < 51)
        {
            level = 51;
        }

        int value;
        try
        {
            lookUpTable.TryGetValue(level, out value);
        }
        catch
        {
            value = 63;
            return value;
        }

        return value;
    }
    /// <summary>
    /// Raises a change notice only for itself; the counter setters raise notices for everything
    /// else.
    /// </summary>
    public long LPOTValue
    {
        get => _LPOTValue;
        set
        {
            _LPOTValue = value;

            OnPropertyChanged(nameof(LPOTValue));
        }
    }

    /// <summary>
    /// Takes the scaled-down value from the popup (key 17), writes it back to the feature
    /// multiplied by 60000, and mirrors it into LPOTValue.
    /// </summary>
    public long OperatingTimeValue
    {
        get => operatingTimeValue;
        set
        {
            operatingTimeValue = value;

            LampOperatingTimeFeature.LampOperationCounter = value * 60000;

            LPOTValue = value;

            OnAllPropertiesChanged();
        }
    }

    /// <summary>
    /// The getter returns the unscaled field, while the setter takes the scaled-down value from the
    /// popup (key 18); setting 2 stores 7,200,000 and shows 2.
    /// </summary>
    public long OnTimeResettableCounter
    {
        get => onTimeResettableCounter;

        set
        {
            onTimeResettableCounter = value * 3600000;

            LPOTValue = value;

            OnAllPropertiesChanged();

            // A value of 1193 updates the shown value and the field, but the monitoring bytes are
            // not rewritten.
            if (value != 1193)
            {
                setMonitoringData206();
            }
        }
    }

    public bool OnTimeDefaultValue
    {
        get => onTimeDefaultValue;
        set
        {
            onTimeDefaultValue = value;

            OnPropertyChanged(nameof(OnTimeDefaultValue));
        }
    }

    /// <summary>
    /// True when either counter source was found in the configuration.
    /// </summary>
    public bool isLPOTAvailable
    {
        get => _isLPOTAvailable;
        set
        {
            _isLPOTAvailable = value;

            OnPropertyChanged(nameof(isLPOTAvailable));
        }
    }

    /// <summary>
    /// Reverse of the constructor's decode: the counter's eight bytes are turned big-endian and the
    /// low four are copied to offset 6. Bits above 32 are dropped, and any exception is only
    /// written to the console.
    /// </summary>
    public void setMonitoringData206()
    {
        byte[] DataBytes;

        try
        {
            DataBytes = BitConverter.GetBytes(onTimeResettableCounter);
            Array.Reverse(DataBytes);
            var tempArray = LampOperatingTimeFeature.OneTimeResettableMonitoring._arrayProgrammingValue;
            Array.Copy(DataBytes, 4, tempArray, 6, 4);
            // Assigns the array back through the property, even though Array.Copy has already
            // changed the array it returned.
            LampOperatingTimeFeature.OneTimeResettableMonitoring._arrayProgrammingValue = tempArray;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
    }

    /// <summary>
    /// Computed from the feature on every read, so it reflects changes that Enable or DisableNFC3
    /// make to Time1.
    /// </summary>
    public int Time1
    {
        get     
        {
            return IsNFC3Tag ? CalculateNFC3CLOTime((int)ConstantLumenFeature.Time1) : (int)ConstantLumenFeature.Time1;
        }
    }

    private int time2;
    /// <summary>
    /// Time2–Time8 and the eight adjustment levels share this pattern: the view model caches the
    /// value, and writes it to the feature only outside NFC3 mode, so NFC3 edits stay in this view
    /// model and are not re-encoded into the packed fields here.
    /// </summary>
    public int Time2
    {
        get => time2;
        set 
        {
            time2 = value;
            if (!IsNFC3Tag)
            {
                ConstantLumenFeature.Time2 = value;
            }
            OnPropertyChanged(nameof(Time2));
        }
    }

    private int time3;
    public int Time3
    {
        get => time3;
        set 
        {
            time3 = value;
            if (!IsNFC3Tag)
            {
                ConstantLumenFeature.Time3 = value;
            }
            OnPropertyChanged(nameof(Time3));
        }
    }

    private int time4;

    public int Time4
    {
        get => time4;
        set 
        {
            time4 = value;
            if (!IsNFC3Tag)
            {
                ConstantLumenFeature.Time4 = value;
            }
            OnPropertyChanged(nameof(Time4));
        }
    }

    private int time5;

    public int Time5
    {
        get => time5;
        set 
        {
            time5 = value;
            if (!IsNFC3Tag)
            {
                ConstantLumenFeature.Time5 = value;
            }
            OnPropertyChanged(nameof(Time5));
        }
    }

    private int time6;

    public int Time6
    {
        get => time6;
        set 
        {
            time6 = value;
            if (!IsNFC3Tag)
            {
                ConstantLumenFeature.Time6 = value;
            }
            OnPropertyChanged(nameof(Time6));
        }
    }

    private int time7;

    public int Time7
    {
        get => time7;
        set 
        {
            time7 = value;
            if (!IsNFC3Tag)
            {
                ConstantLumenFeature.Time7 = value;
            }
            OnPropertyChanged(nameof(Time7));
        }
    }
    private int time8;

    public int Time8
    {
        get => time8;
        set 
        {
            time8 = value;

            if (!IsNFC3Tag)
            {
                ConstantLumenFeature.Time8 = value;
            }
            OnPropertyChanged(nameof(Time8));
        }
    }

    private int adjustmentLevel1;

    public int AdjustmentLevel1
    {
        get => adjustmentLevel1;
        set 
        {
            adjustmentLevel1 = value;
            if (!IsNFC3Tag)
            {
                ConstantLumenFeature.AdjustmentLevel1 = value;
            }
            OnPropertyChanged(nameof(AdjustmentLevel1));
        }
    }

    private int adjustmentLevel2;

    public int AdjustmentLevel2
    {
        get => adjustmentLevel2;
        set 
        {
            adjustmentLevel2 = value;
            if (!IsNFC3Tag)
            {
                ConstantLumenFeature.AdjustmentLevel2 = value;
            }
            OnPropertyChanged(nameof(AdjustmentLevel2));
        }
    }

    private int adjustmentLevel3;

    public int AdjustmentLevel3
    {
        get => adjustmentLevel3;
        set
        {
            adjustmentLevel3 = value;
            if (!IsNFC3Tag)
            {
                ConstantLumenFeature.AdjustmentLevel3 = value;
            }
            OnPropertyChanged(nameof(AdjustmentLevel3));
        }
    }

    private int adjustmentLevel4;

    public int AdjustmentLevel4
    {
        get => adjustmentLevel4;
        set 
        {
            adjustmentLevel4 = value;
            if (!IsNFC3Tag)
            {
                ConstantLumenFeature.AdjustmentLevel4 = value;
            }
            OnPropertyChanged(nameof(AdjustmentLevel4));
        }
    }

    private int adjustmentLevel5;
    public int AdjustmentLevel5
    {
        get => adjustmentLevel5;
        set 
        {
            adjustmentLevel5 = value;
            if (!IsNFC3Tag)
            {
                ConstantLumenFeature.AdjustmentLevel5 = value;
            }
            OnPropertyChanged(nameof(AdjustmentLevel5));
        }
    }

    private int adjustmentLevel6;
    public int AdjustmentLevel6
    {
        get => adjustmentLevel6;
        set 
        {
            adjustmentLevel6 = value;
            if (!IsNFC3Tag)
            {
                ConstantLumenFeature.AdjustmentLevel6 = value;
            }
            OnPropertyChanged(nameof(AdjustmentLevel6));
        }
    }

    private int adjustmentLevel7;
    public int AdjustmentLevel7
    {
        get => adjustmentLevel7;
        set 
        {
            adjustmentLevel7 = value;
            if (!IsNFC3Tag)
            {
                ConstantLumenFeature.AdjustmentLevel7 = value;
            }
            OnPropertyChanged(nameof(AdjustmentLevel7));
        }
    }

    private int adjustmentLevel8;
    public int AdjustmentLevel8
    {
        get => adjustmentLevel8;
        set 
        {
            adjustmentLevel8 = value;
            if (!IsNFC3Tag)
            {
                ConstantLumenFeature.AdjustmentLevel8 = value;
            }
            OnPropertyChanged(nameof(AdjustmentLevel8));
        }
    }

    /// <summary>
    /// Carries the data one popup needs to show and validate a single value, plus the command that
    /// it uses to report the result.
    /// </summary>
    public class SetConstantLumenParameter : BaseViewModelParameter
    {
        public SetConstantLumenParameter(bool isModal) : base(isModal)
        {
        }

        public ParameteryType ParameteryType { get; set; }
        public int ItemSelected { get; set; }
        public AdjustmentLevelOutput AdjustmentLevelValues { get; set; }
        public TimeOuput TimeValues { get; set; }
        public int DefaultValue { get; set; }
        public int MaxValue { get; set; }
        /// <summary>
        /// Expected to receive a KeyValuePair&lt;int, int&gt; in the key scheme of OnUpdateValue.
        /// </summary>
        public ICommand UpdateValueCommand { get; set; }
        public bool CLOZigzag { get; set; }
        public bool NFC1 { get; set; }
        public bool NFC3 { get; set; }
        /// <summary>
        /// In NFC3 mode, these are the neighbouring step values that RetrieveNFC3PopupValue
        /// returns.
        /// </summary>
        public int PreviousValue { get; set; }
        public int NextValue { get; set; }
    }

    /// <summary>
    /// Chooses which kind of value the popup edits; the two counter kinds are picked by the active
    /// counter source.
    /// </summary>
    public enum ParameteryType
    {
        OperatingTime,
        Time,
        AdjustmentLevel,
        OnTimeResetable
    }
}
