/*
 * Shows and edits a feature's constant-lumen settings: eight time points, eight adjustment levels
 * and a lamp counter shown as LPOTValue. Each edit opens a ConstantLumenPopupViewModel. The
 * constructor reads the current configuration once to choose a mode. On NFC3 interfaces, times and
 * levels are unpacked from packed raw bytes into cached fields: a 4-bit time nibble, a 4-bit level
 * nibble and two bits from DutyCycleHB1_8. Otherwise the raw feature values are used as they are.
 * Each popup receives the UpdateValue command, which routes a key/value pair into OnUpdateValue
 * and then a property setter; outside NFC3 those setters write straight to the feature. The
 * counter comes either from LampOperationCounter or from four bytes of the
 * OneTimeResettableMonitoring programming value, depending on which configuration key exists.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using MvvmCross.Commands;
using Syrovio.T4TField.ViewModels.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.KeyService.Contracts;
using Syrovio.T4TField.Resources;
using Acr.UserDialogs;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using System.Linq;

namespace Syrovio.T4TField.ViewModels
{
    /// <summary>
    /// The NFC mode flags and the counter source are fixed at construction from one configuration
    /// read. Every setter ends in RaisePropertyChanged or RaiseAllPropertiesChanged so bound views
    /// refresh.
    /// </summary>
    internal class ConstantLumenViewModel : BaseFeatureViewModel
    {
        /// <summary>
        /// Upper bound of the lamp counter, from the configured IntMaxValue divided by 60000. It is
        /// set only in the LampOperationCounter branch of the constructor and stays 0 otherwise.
        /// </summary>
        private readonly long MaxOperatingTimeValue;
        /// <summary>
        /// Backing field of LPOTValue: the raw counter divided by 60000 or by 3600000, depending on
        /// the source.
        /// </summary>
        private long _LPOTValue;
        private long operatingTimeValue;
        /// <summary>
        /// Raw on-time counter. After construction it holds the decoded bytes; after each
        /// OnTimeResettableCounter set it holds value * 3600000, which setMonitoringData206 encodes
        /// back into bytes.
        /// </summary>
        private long onTimeResettableCounter;
        private bool _isLPOTAvailable;
        public IConstantLumenFeature ConstantLumenFeature { get; }

        /// <summary>
        /// Tells the popup which kind of value it edits. OperatingTime or OnTimeResetable is chosen
        /// by counter source; Time and AdjustmentLevel are chosen by the time and level commands.
        /// </summary>
        public enum ParameteryType
        {
            OperatingTime,
            Time,
            AdjustmentLevel,
            OnTimeResetable
        }
        /// <summary>
        /// Maps each level from 51 (0x33) to 100 (0x64) to a 6-bit code. Filled by initLookUpTable
        /// and read through LUTable by CalculateDutyCycleLB.
        /// </summary>
        public Dictionary<int, int> lookUpTable = new Dictionary<int, int>();
        /// <summary>
        /// Cached times 2 to 8. In NFC3 mode they hold decoded values and are the only place edits
        /// land. Time1 has no field because it is computed from the feature on each read.
        /// </summary>
        private int time2;
        private int time3;
        private int time4;
        private int time5;
        private int time6;
        private int time7;
        private int time8;
        /// <summary>
        /// Cached levels 1 to 8: decoded from packed bits in NFC3 mode, read from AdjustmentLevel1
        /// to AdjustmentLevel8 otherwise.
        /// </summary>
        private int adjustmentLevel1;
        private int adjustmentLevel2;
        private int adjustmentLevel3;
        private int adjustmentLevel4;
        private int adjustmentLevel5;
        private int adjustmentLevel6;
        private int adjustmentLevel7;
        private int adjustmentLevel8;
        /// <summary>
        /// Starts true and is cleared by the constructor only when the decoded on-time counter
        /// divides to 1193.
        /// </summary>
        private bool onTimeDefaultValue = true;

        public ILampOperatingTimeFeature LampOperatingTimeFeature { get; }
        /// <summary>
        /// Read from configuration once and passed to each popup.
        /// </summary>
        private bool CLOZigzag { get; }
        /// <summary>
        /// Both tag flags come from separate InterfaceTypes.Contains checks, so neither excludes
        /// the other.
        /// </summary>
        private bool IsNFC3Tag { get; }
        private bool IsNFC1Tag { get; }
        /// <summary>
        /// True when the configuration holds the LampOperationCounter key; this source wins over
        /// isOnTimeResettable when both keys exist.
        /// </summary>
        private bool isLampOperatingActive { get; }
        private bool isOnTimeResettable { get; }
        /// <summary>
        /// Order matters here. The counter branch and the enable check read the feature first, the
        /// time and level caches are filled next, and the lookup table is built before the commands
        /// exist, so LUTable has entries once any binding can act.
        /// </summary>
        public ConstantLumenViewModel(IConstantLumenFeature constantLumenFeature,
            ILampOperatingTimeFeature lampOperatingTimeFeature, IKeyService keyService, IUserDialogs userDialogs, IConfigurationService configurationService) : base(keyService)
        {
            Title = AppResources.F_Report_CostantLumen;
            IFeature feature = constantLumenFeature;
            ConstantLumenFeature = constantLumenFeature;
            LampOperatingTimeFeature = lampOperatingTimeFeature;
            // The configuration is read only here; later changes to it do not reach this view
            // model.
            var config = configurationService.GetCurrentConfiguration();
            CLOZigzag = config.CLOZigzag == "1";
            IsNFC3Tag = config.InterfaceTypes.Contains("NFC3");
            IsNFC1Tag = config.InterfaceTypes.Contains("NFC");


            //Get LPOT versions starting here..
            isLampOperatingActive = config.PropertyDictonary.Keys.ToList().Contains("Info-0:LampOperationCounter");
            isOnTimeResettable = config.PropertyDictonary.Keys.ToList().Contains("ValData206-0:MonitoringDataContent");
            
            // Example: a LampOperationCounter of 7,200,000 gives operatingTimeValue and LPOTValue
            // 120 by integer division.
            if (isLampOperatingActive)
            {
                isLPOTAvailable = true;
                MaxOperatingTimeValue = (long)(config.PropertyDictonary["Info-0:LampOperationCounter"].IntMaxValue / 60000u);
                operatingTimeValue = LampOperatingTimeFeature.LampOperationCounter / 60000;
                LPOTValue = operatingTimeValue;
            }else if (isOnTimeResettable)
            {
                isLPOTAvailable = true;
                // The 8-byte buffer starts zeroed. Four bytes from offset 6 go into positions 4 to
                // 7, and reversing moves them to positions 0 to 3 in reverse order. On a
                // little-endian platform, ToUInt64 then reads them as a big-endian 32-bit number:
                // bytes 00 36 EE 80 give 3,600,000, so LPOTValue is 1.
                byte[] monitoringValue = new byte[8];
                byte[] monitoringDataFeatureVal = LampOperatingTimeFeature.OneTimeResettableMonitoring._arrayProgrammingValue;
                // Needs at least 10 bytes in the programming value; Array.Copy throws otherwise,
                // and nothing in the constructor catches it.
                Array.Copy(monitoringDataFeatureVal,
                6, monitoringValue,
                4, 4);
                Array.Reverse(monitoringValue);
                onTimeResettableCounter = (long)BitConverter.ToUInt64(
                    monitoringValue, 0);
                LPOTValue = onTimeResettableCounter / 3600000;
                // Clears OnTimeDefaultValue. The same value 1193 also makes
                // OnTimeResettableCounter's setter skip the byte write-back.
                if (LPOTValue == 1193) OnTimeDefaultValue = false;


            }
            else
            {
                // With neither configuration key present, the counter is hidden and
                // MaxOperatingTimeValue stays 0.
                isLPOTAvailable = false;
            }
            //end


            IsEnabled = IsNFC3Tag ? ValidateNFC3DefaultValues() : constantLumenFeature.Enable == 1;
            
            // IsEnabled, set above, is true in NFC3 mode unless the raw bytes hold the pattern
            // DisableNFC3 writes; in other modes it is true when Enable is 1.
            EnableFeature = feature.Info.Lock != ProtectionLock.Lock;
            if (!EnableFeature)
            {
                // Task.Run is not awaited, so the constructor finishes without waiting for the
                // locked-feature alert to be dismissed.
                System.Threading.Tasks.Task.Run(async () => {
                    await userDialogs.AlertAsync(AppResources.F_ConstantLumenDisableMessage);
                });
            }
            Lock = feature.Info.Lock;
            // In NFC3 mode each raw time byte goes through CalculateNFC3CLOTime; for example, 0x2A
            // keeps nibble 10 and becomes 82. Otherwise the raw value is cast unchanged.
            time2 = IsNFC3Tag ? CalculateNFC3CLOTime((int)ConstantLumenFeature.Time2) : (int)ConstantLumenFeature.Time2;
            time3 = IsNFC3Tag ? CalculateNFC3CLOTime((int)ConstantLumenFeature.Time3) : (int)ConstantLumenFeature.Time3;
            time4 = IsNFC3Tag ? CalculateNFC3CLOTime((int)ConstantLumenFeature.Time4) : (int)ConstantLumenFeature.Time4;
            time5 = IsNFC3Tag ? CalculateNFC3CLOTime((int)ConstantLumenFeature.Time5) : (int)ConstantLumenFeature.Time5;
            time6 = IsNFC3Tag ? CalculateNFC3CLOTime((int)ConstantLumenFeature.Time6) : (int)ConstantLumenFeature.Time6;
            time7 = IsNFC3Tag ? CalculateNFC3CLOTime((int)ConstantLumenFeature.Time7) : (int)ConstantLumenFeature.Time7;
            time8 = IsNFC3Tag ? CalculateNFC3CLOTime((int)ConstantLumenFeature.Time8) : (int)ConstantLumenFeature.Time8;

            // Each NFC3 level combines the upper nibble of the matching raw Time byte with that
            // index's two bits of DutyCycleHB1_8, so levels depend on the Time fields too.
            adjustmentLevel1 = IsNFC3Tag ? CalculateNFC3CLOLevel((int)ConstantLumenFeature.Time1,
                (int)ConstantLumenFeature.DutyCycleHB1_8, 1) : (int)ConstantLumenFeature.AdjustmentLevel1;
            adjustmentLevel2 = IsNFC3Tag ? CalculateNFC3CLOLevel((int)ConstantLumenFeature.Time2,
                (int)ConstantLumenFeature.DutyCycleHB1_8, 2) : (int)ConstantLumenFeature.AdjustmentLevel2;
            adjustmentLevel3 = IsNFC3Tag ? CalculateNFC3CLOLevel((int)ConstantLumenFeature.Time3,
                (int)ConstantLumenFeature.DutyCycleHB1_8, 3) : (int)ConstantLumenFeature.AdjustmentLevel3;
            adjustmentLevel4 = IsNFC3Tag ? CalculateNFC3CLOLevel((int)ConstantLumenFeature.Time4,
                (int)ConstantLumenFeature.DutyCycleHB1_8, 4) : (int)ConstantLumenFeature.AdjustmentLevel4;
            adjustmentLevel5 = IsNFC3Tag ? CalculateNFC3CLOLevel((int)ConstantLumenFeature.Time5,
                (int)ConstantLumenFeature.DutyCycleHB1_8, 5) : (int)ConstantLumenFeature.AdjustmentLevel5;
            adjustmentLevel6 = IsNFC3Tag ? CalculateNFC3CLOLevel((int)ConstantLumenFeature.Time6,
                (int)ConstantLumenFeature.DutyCycleHB1_8, 6) : (int)ConstantLumenFeature.AdjustmentLevel6;
            adjustmentLevel7 = IsNFC3Tag ? CalculateNFC3CLOLevel((int)ConstantLumenFeature.Time7,
                (int)ConstantLumenFeature.DutyCycleHB1_8, 7) : (int)ConstantLumenFeature.AdjustmentLevel7;
            adjustmentLevel8 = IsNFC3Tag ? CalculateNFC3CLOLevel((int)ConstantLumenFeature.Time8,
                (int)ConstantLumenFeature.DutyCycleHB1_8, 8) : (int)ConstantLumenFeature.AdjustmentLevel8;

            initLookUpTable();
            // UpdateValue is handed to every popup as UpdateValueCommand, and OnUpdateValue routes
            // its key/value pair.
            SetOperatingTimeOrOneTimeCommand = new MvxCommand<int>(OnSetOperatingTimeOrOneTimeCommand);
            SetTimeCommand = new MvxCommand<int>(OnSetTimeCommand);
            SetAdjustmentLevelCommand = new MvxCommand<int>(OnSetAdjustmentLevelCommand);
            UpdateValue = new MvxCommand<KeyValuePair<int, int>>(OnUpdateValue);
        }

        public ICommand SetOperatingTimeOrOneTimeCommand { get; set; }
        public ICommand SetTimeCommand { get; set; }
        public ICommand SetAdjustmentLevelCommand { get; set; }
        public ICommand UpdateValue { get; set; }
        /// <summary>
        /// Opens the counter popup. The default comes from whichever source the constructor chose,
        /// and MaxValue is fixed at 279 regardless of MaxOperatingTimeValue.
        /// </summary>
        private void OnSetOperatingTimeOrOneTimeCommand(int itemSelected)
        {
            //Gets the parameters of the popUp based on LPOT version..
            int defaultValueLPOT;
            ParameteryType parameteryType;
           if(isLampOperatingActive){
                defaultValueLPOT = (int)(LampOperatingTimeFeature.LampOperationCounter / 60000);
                parameteryType = ParameteryType.OperatingTime;
            }else{
                // OnTimeResettableCounter returns the raw field, which holds the counter scaled by
                // 3600000, so this division gives the same scale as LPOTValue; for example,
                // 18,000,000 gives 5.
                defaultValueLPOT = (int)(OnTimeResettableCounter / 3600000);
                parameteryType = ParameteryType.OnTimeResetable;
            }
            //ends

        this.MyShowViewModel<ConstantLumenPopupViewModel>(RequestType.Popup,
        new SetConstantLumenParameter(true)
        {
            ItemSelected = itemSelected,
            ParameteryType = parameteryType,
            DefaultValue = defaultValueLPOT,
            MaxValue = 279,
            UpdateValueCommand = UpdateValue
        });
        }
        /// <summary>
        /// Opens the time popup only while IsEnabled; itemSelected runs from 1 to 8. Item 1 always
        /// opens with DefaultValue 0 and PreviousValue 0. Other items are skipped when their Times
        /// entry at itemSelected - 1 is 255.
        /// </summary>
        private void OnSetTimeCommand(int itemSelected)
        {
            if (IsEnabled &&
                itemSelected != 1 &&
                    ConstantLumenFeature.Times[itemSelected - 1] != 255)
            {
                // DefaultValue reads the decoded cache in NFC3 mode and the raw Times entry
                // otherwise. PreviousValue and NextValue use neighbouring indices through
                // RetrieveNFC3PopupValue whatever the tag type; for example, item 3 gets Time2 and
                // Time4.
                this.MyShowViewModel<ConstantLumenPopupViewModel>(RequestType.Popup,
                new SetConstantLumenParameter(true)
                {
                    ItemSelected = itemSelected,
                    ParameteryType = ParameteryType.Time,
                    TimeValues = ConstantLumenFeature.Times,
                    AdjustmentLevelValues = ConstantLumenFeature.AdjustmentLevels,
                    DefaultValue = IsNFC3Tag ? RetrieveNFC3PopupValue(itemSelected) : (int)ConstantLumenFeature.Times[itemSelected - 1],
                    MaxValue = (int)ConstantLumenFeature.TimesMax[itemSelected],
                    UpdateValueCommand = UpdateValue,
                    CLOZigzag = CLOZigzag,
                    NFC1 = IsNFC1Tag,
                    NFC3 = IsNFC3Tag,
                    PreviousValue = RetrieveNFC3PopupValue(itemSelected - 1),
                    NextValue = RetrieveNFC3PopupValue(itemSelected + 1)
                });
            }
            else if (IsEnabled && itemSelected == 1)
            {
                // Item 1 keeps MaxValue from TimesMax[1] but fixes both the starting and previous
                // values at 0.
                this.MyShowViewModel<ConstantLumenPopupViewModel>(RequestType.Popup,
                new SetConstantLumenParameter(true)
                {
                    ItemSelected = itemSelected,
                    ParameteryType = ParameteryType.Time,
                    TimeValues = ConstantLumenFeature.Times,
                    AdjustmentLevelValues = ConstantLumenFeature.AdjustmentLevels,
                    DefaultValue = 0,
                    MaxValue = (int)ConstantLumenFeature.TimesMax[itemSelected],
                    UpdateValueCommand = UpdateValue,
                    CLOZigzag = CLOZigzag,
                    NFC1 = IsNFC1Tag,
                    NFC3 = IsNFC3Tag,
                    PreviousValue = 0,
                    NextValue = RetrieveNFC3PopupValue(itemSelected + 1)
        });
            }
        }
        /// <summary>
        /// Works like OnSetTimeCommand, but levels map to RetrieveNFC3PopupValue indices 9 to 16 by
        /// adding 8. For example, item 3 reads AdjustmentLevel3 at index 11, with neighbours at 10
        /// and 12.
        /// </summary>
        private void OnSetAdjustmentLevelCommand(int itemSelected)
        {
            if (IsEnabled &&
                itemSelected != 1 &&
                    ConstantLumenFeature.Times[itemSelected] != 255)
            {
                // In NFC3 mode MaxValue is 100, the highest level CalculateNFC3CLOLevel can
                // produce; otherwise it comes from AdjustmentLevelsMax.
                this.MyShowViewModel<ConstantLumenPopupViewModel>(RequestType.Popup,
                new SetConstantLumenParameter(true)
                {
                    ItemSelected = itemSelected,
                    ParameteryType = ParameteryType.AdjustmentLevel,
                    AdjustmentLevelValues = ConstantLumenFeature.AdjustmentLevels,
                    DefaultValue = IsNFC3Tag ? RetrieveNFC3PopupValue(itemSelected + 8) : (int)ConstantLumenFeature.AdjustmentLevels[itemSelected - 1],
                    MaxValue = IsNFC3Tag ? 100 : (int)ConstantLumenFeature.AdjustmentLevelsMax[itemSelected],
                    UpdateValueCommand = UpdateValue,
                    CLOZigzag = CLOZigzag,
                    NFC1 = IsNFC1Tag,
                    NFC3 = IsNFC3Tag,
                    PreviousValue = RetrieveNFC3PopupValue(itemSelected + 7),
                    NextValue = RetrieveNFC3PopupValue(itemSelected + 9)
                });
            }
            else if (IsEnabled && itemSelected == 1)
            {
                // Item 1 opens at 70 with PreviousValue 70 instead of reading the stored level.
                this.MyShowViewModel<ConstantLumenPopupViewModel>(RequestType.Popup,
                new SetConstantLumenParameter(true)
                {
                    ItemSelected = itemSelected,
                    ParameteryType = ParameteryType.AdjustmentLevel,
                    AdjustmentLevelValues = ConstantLumenFeature.AdjustmentLevels,
                    DefaultValue = 70,
                    MaxValue = IsNFC3Tag ? 100 : (int)ConstantLumenFeature.AdjustmentLevelsMax[itemSelected],
                    UpdateValueCommand = UpdateValue,
                    CLOZigzag = CLOZigzag,
                    NFC1 = IsNFC1Tag,
                    NFC3 = IsNFC3Tag,
                    PreviousValue = 70,
                    NextValue = RetrieveNFC3PopupValue(itemSelected + 9)
                });
            }
        }

        /// <summary>
        /// Key 1 is ignored because Time1 is computed from the feature. Keys 2 to 8 set Time2 to
        /// Time8, keys 9 to 16 set the levels, 17 sets OperatingTimeValue and 18 sets
        /// OnTimeResettableCounter.
        /// </summary>
        private void OnUpdateValue(KeyValuePair<int, int> property)
        {
            switch (property.Key)
            {
                case 1:
                    break;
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
                    // The setter scales this value by 3600000 and rewrites the monitoring bytes
                    // unless the value is 1193.
                    OnTimeResettableCounter = property.Value;
                    break;
                default:
                    // Keys outside 1 to 18 throw a plain Exception, which nothing here catches.
                    throw new Exception("Item Selected Error");
            }


        }

        /// <summary>
        /// Payload for ConstantLumenPopupViewModel; every call in this class builds it with isModal
        /// true.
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
            public ICommand UpdateValueCommand { get; set; }
            public bool CLOZigzag { get; set; }
            public bool NFC1 { get; set; }
            public bool NFC3 { get; set; }

            /// <summary>
            /// Neighbouring values of the edited entry: read through RetrieveNFC3PopupValue, or
            /// fixed at 0 or 70 for item 1.
            /// </summary>
            public int PreviousValue { get; set; }
            public int NextValue { get; set; }
        }

        /// <summary>
        /// Shares its index space with OnUpdateValue: 1 to 8 are times and 9 to 16 are levels. Any
        /// other index, such as 0 or 17, returns 0.
        /// </summary>
        private int RetrieveNFC3PopupValue(int index)
        {
            switch (index)
            {
                // Index 1 reads Time1, which is decoded from the feature on each call rather than
                // taken from a cached field.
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
                    return 0;
            }
        }

        /// <summary>
        /// Returns false only when all nine raw fields match the pattern DisableNFC3 writes. Any
        /// single difference, such as Time1 241 from the Enable setter, makes it true.
        /// </summary>
        public bool ValidateNFC3DefaultValues()
        {
            if(ConstantLumenFeature.DutyCycleHB1_8 == 65535 && ConstantLumenFeature.Time1 == 240 &&
                ConstantLumenFeature.Time2 == 241 && ConstantLumenFeature.Time3 == 242 &&
                ConstantLumenFeature.Time4 == 243 && ConstantLumenFeature.Time5 == 244 &&
                ConstantLumenFeature.Time6 == 245 && ConstantLumenFeature.Time7 == 246 &&
                ConstantLumenFeature.Time8 == 247)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the pattern ValidateNFC3DefaultValues tests for: DutyCycleHB1_8 65535 and Time1
        /// to Time8 set to 240 to 247. The cached time and level fields are not recomputed.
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
        public bool ShowPicker
        {
            get
            {
                return !IsNFC1Tag;
            }
        }

        /// <summary>
        /// Fixed at construction from the feature lock; a locked feature makes it false.
        /// </summary>
        public bool EnableFeature { get; }
        /// <summary>
        /// Unlike IsEnabled, this getter re-reads the feature on every access.
        /// </summary>
        public bool Enable
        {
            get
            {
                return IsNFC3Tag ? ValidateNFC3DefaultValues() : ConstantLumenFeature.Enable == 1;
            }
            set
            {
                // Enable is written in every mode; in NFC3 mode the raw time bytes change as well.
                ConstantLumenFeature.Enable = (value ? 1 : 0);
                if (IsNFC3Tag)
                {
                    if (value)
                    {
                        // Setting Time1 to 241 breaks the disable pattern, so
                        // ValidateNFC3DefaultValues returns true. Time1 then reads as 8, because
                        // nibble 1 * 8192 / 1000 is 8.192. The other bytes keep their current
                        // values.
                        ConstantLumenFeature.Time1 = 241;
                    }
                    else
                    {
                        DisableNFC3();
                    }
                }
                IsEnabled = value;
                // Raises every property, so Time1 and the other bound values refresh.
                RaiseAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Decodes a raw time byte: only its low nibble counts, multiplied by 8192, divided by 1000
        /// and rounded. Nibble 10 gives 81.92, so 82; the largest nibble, 15, gives 122.88, so 123.
        /// CalculateDutyCycleLB performs the reverse step.
        /// </summary>
        private int CalculateNFC3CLOTime(long dutyCycleLB)
        {
            //Get only the 4 bits LB
            ulong convBitValue = (ulong)(dutyCycleLB & 0xF);

            // Computed in double so the division by 1000 keeps its fraction for Math.Round.
            double convValue = convBitValue * (8192);
            double convBitMS = convValue / 1000;

            return (int)Math.Round(convBitMS);
        }

        /// <summary>
        /// Builds a 6-bit code c: bits 0 to 3 are the upper nibble of the raw time byte, and bits 4
        /// and 5 are this index's two bits of DutyCycleHB1_8, starting at bit 2*(index-1). The code
        /// then becomes ((c + 64) * 100) / 128 + 1 in integer math, so results run from 51 (c = 0)
        /// to 100 (c = 63).
        /// </summary>
        private int CalculateNFC3CLOLevel(long dutyCycleLB, long dutyCycleHB1_8, int index)
        {
            //Get LB bits 4 to 7
            ulong convBitValue = (ulong)((dutyCycleLB & 0xF0) >> 4);
            ulong convBitMiddleValue;

            // Each case masks one bit pair and moves it to bits 4 and 5; index 3's pair is already
            // there. An index outside 1 to 8 contributes nothing.
            switch (index)
            {
                case 1:
                    convBitMiddleValue = (ulong)(dutyCycleHB1_8 & 3);
                    convBitMiddleValue <<= 4;
                    break;
                case 2:
                    convBitMiddleValue = (ulong)(dutyCycleHB1_8 & 12);
                    convBitMiddleValue <<= 2;
                    break;
                case 3:
                    convBitMiddleValue = (ulong)(dutyCycleHB1_8 & 48);
                    break;
                case 4:
                    convBitMiddleValue = (ulong)(dutyCycleHB1_8 & 192);
                    convBitMiddleValue >>= 2;
                    break;
                case 5:
                    convBitMiddleValue = (ulong)(dutyCycleHB1_8 & 768);
                    convBitMiddleValue >>= 4;
                    break;
                case 6:
                    convBitMiddleValue = (ulong)(dutyCycleHB1_8 & 3072);
                    convBitMiddleValue >>= 6;
                    break;
                case 7:
                    convBitMiddleValue = (ulong)(dutyCycleHB1_8 & 12288);
                    convBitMiddleValue >>= 8;
                    break;
                case 8:
                    convBitMiddleValue = (ulong)(dutyCycleHB1_8 & 49152);
                    convBitMiddleValue >>= 10;
                    break;
                default:
                    convBitMiddleValue = 0;
                    break;
            }

            convBitValue = convBitMiddleValue | convBitValue;

            // Example: time byte 0x5A (upper nibble 5), with bits 0 and 1 of DutyCycleHB1_8 equal
            // to 2, gives c = 32 | 5 = 37. Then 10100 / 128 = 78, and the level is 79.
            convBitValue = ((convBitValue + 64) * 100) / 128;
            uint a = (uint)(convBitValue + 1);
            return (int)a;
        }
        /// <summary>
        /// Encodes a time and level back into a raw low byte. The low nibble is time * 1000 / 8192
        /// truncated, and the high nibble is the low four bits of LUTable(level). Example: level 79
        /// and time 82 give 10 and 37 &amp; 0xF = 5, so 0x5A. The two upper bits of the table code
        /// are not placed here.
        /// </summary>
        public int CalculateDutyCycleLB(int level, double timeNotRounded)
        {
            // Above 122880 (128 * 960), i.e. times over 122.88, the time nibble is pinned at 0xF
            // so it never spills past four bits; exactly 122.88 still gives 15.
            if ((timeNotRounded *1000) > (128*960))
            {
                return (0xF | ((byte)((LUTable(level) & 0xF) << 4)));
            }

            return (byte)((timeNotRounded *1000 )/8192) | ((byte)((LUTable(level) & 0xF) << 4));
        }

        /// <summary>
        /// Clearing first lets this run again without Dictionary.Add throwing on a duplicate key.
        /// The keys cover every level from 51 to 100, and each value is the code
        /// CalculateNFC3CLOLevel maps back to its key; for example, 0x4F (79) holds 37.
        /// </summary>
        private void initLookUpTable()
        {
            
            lookUpTable.Clear();
            lookUpTable.Add(0x33,1);
            lookUpTable.Add(0x34,2);
            lookUpTable.Add(0x35,3);
            lookUpTable.Add(0x36,5);
            lookUpTable.Add(0x37,6);
            lookUpTable.Add(0x38,7);
            lookUpTable.Add(0x39,8);
            lookUpTable.Add(0x3A,10);
            lookUpTable.Add(0x3B,11);
            lookUpTable.Add(0x3C,12);
            lookUpTable.Add(0x3D,14);
            lookUpTable.Add(0x3E,15);
            lookUpTable.Add(0x3F,16);
            lookUpTable.Add(0x40,17);
            lookUpTable.Add(0x41,19);
            lookUpTable.Add(0x42,20);
            lookUpTable.Add(0x43,21);
            lookUpTable.Add(0x44,23);
            lookUpTable.Add(0x45,24);
            lookUpTable.Add(0x46,25);
            lookUpTable.Add(0x47,26);
            lookUpTable.Add(0x48,28);
            lookUpTable.Add(0x49,29);
            lookUpTable.Add(0x4A,30);
            lookUpTable.Add(0x4B,31);
            lookUpTable.Add(0x4C,33);
            lookUpTable.Add(0x4D,34);
            lookUpTable.Add(0x4E,35);
            lookUpTable.Add(0x4F,37);
            lookUpTable.Add(0x50,38);
            lookUpTable.Add(0x51,39);
            lookUpTable.Add(0x52,40);
            lookUpTable.Add(0x53,42);
            lookUpTable.Add(0x54,43);
            lookUpTable.Add(0x55,44);
            lookUpTable.Add(0x56,46);
            lookUpTable.Add(0x57,47);
            lookUpTable.Add(0x58,48);
            lookUpTable.Add(0x59,49);
            lookUpTable.Add(0x5A,51);
            lookUpTable.Add(0x5B,52);
            lookUpTable.Add(0x5C,53);
            lookUpTable.Add(0x5D,55);
            lookUpTable.Add(0x5E,56);
            lookUpTable.Add(0x5F,57);
            lookUpTable.Add(0x60,58);
            lookUpTable.Add(0x61,60);
            lookUpTable.Add(0x62,61);
            lookUpTable.Add(0x63,62);
            lookUpTable.Add(0x64,63);
        }

        /// <summary>
        /// Clamps level into 51 to 100 first, so 0 or 120 look up 51 or 100. With the table filled,
        /// every clamped level has an entry. The catch branch returns 0x3F.
        /// </summary>
        public int LUTable(int level)
        {
            if (level > 100) level = 100;
            if (level < 0x33) level = 0x33;

            int temp;

            try
            {
                lookUpTable.TryGetValue(level, out temp);
            }
            catch
            {
                temp = 0x3F;
                return temp;
            }

            return temp;
        }

        /// <summary>
        /// Raises only its own change; setters that change more values raise everything themselves.
        /// </summary>
        public long LPOTValue
        {
            get
            {
                return _LPOTValue;
            }
            set
            {
                _LPOTValue = value;
                RaisePropertyChanged("LPOTValue");
            }
        }

        /// <summary>
        /// Setting writes value * 60000 to the feature's LampOperationCounter, the inverse of the
        /// constructor's division; for example, 120 becomes 7,200,000.
        /// </summary>
        public long OperatingTimeValue
        {
            get
            {
                return operatingTimeValue;
            }
            set
            {
                operatingTimeValue = value;
                LampOperatingTimeFeature.LampOperationCounter = value * 60000;
                LPOTValue = value;
                RaiseAllPropertiesChanged();
            }
        }

        /// <summary>
        /// The getter returns the scaled raw field, while the setter takes the unscaled value. For
        /// example, setting 5 stores 18,000,000 and sets LPOTValue to 5.
        /// </summary>
        public long OnTimeResettableCounter
        {
            get
            {
                return onTimeResettableCounter;
            }
            set
            {
                onTimeResettableCounter = value * 3600000;
                LPOTValue = value;
                RaiseAllPropertiesChanged();
                // The field must be updated before setMonitoringData206 runs, since that method
                // encodes the field. A value of 1193 leaves the bytes as they were.
                if (value != 1193) setMonitoringData206();
                
            }
        }
        public bool OnTimeDefaultValue
        {
            get
            {
                return onTimeDefaultValue;
            }
            set
            {
                onTimeDefaultValue = value;
                RaisePropertyChanged("OnTimeDefaultValue");

            }
        }

        /// <summary>
        /// True when either counter source was found in the configuration.
        /// </summary>
        public bool isLPOTAvailable
        {
            get
            {
                return _isLPOTAvailable;
            }
            set
            {
                _isLPOTAvailable = value;
                RaisePropertyChanged("isLPOTAvailable");
            }
        }

        /// <summary>
        /// Reverses the constructor's decode: on a little-endian platform the counter is made
        /// big-endian, and its low four bytes go to offsets 6 to 9. 18,000,000 is 0x0112A880, so
        /// bytes 01 12 A8 80 are written. Counters above 32 bits lose their upper bytes.
        /// </summary>
        public void setMonitoringData206()
        {
            //set monitoring Data 206 from the hours..
            try
            {
                Byte[] hoursOnTime = BitConverter.GetBytes(onTimeResettableCounter);
                Array.Reverse(hoursOnTime);
                byte[] monitoringDataFeatureVal = LampOperatingTimeFeature.OneTimeResettableMonitoring._arrayProgrammingValue;
                Array.Copy(hoursOnTime,
                        4, monitoringDataFeatureVal,
                    6, 4);
                // The array was modified in place; this assignment stores back the same reference
                // it was read from.
                LampOperatingTimeFeature.OneTimeResettableMonitoring._arrayProgrammingValue = monitoringDataFeatureVal;
            }
            catch (Exception e)
            {
                // Any failure, such as a programming value shorter than 10 bytes, is only written
                // to the console. The field and LPOTValue keep the new value.
                Console.WriteLine(e.Message);
            }
        }
        /// <summary>
        /// Not cached, unlike Time2 to Time8: in NFC3 mode the raw byte is decoded on every read,
        /// so this follows the Enable setter's change to Time1.
        /// </summary>
        public int Time1 => IsNFC3Tag ? CalculateNFC3CLOTime((int)ConstantLumenFeature.Time1) : (int)ConstantLumenFeature.Time1;

        /// <summary>
        /// In NFC3 mode only the cached field changes and the feature keeps its raw byte, so the
        /// packed form is not updated here. Time3 to Time8 behave the same way.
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
                RaiseAllPropertiesChanged();
            }
        }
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
                RaiseAllPropertiesChanged();
            }
        }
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
                RaiseAllPropertiesChanged();
            }
        }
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
                RaiseAllPropertiesChanged();
            }
        }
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
                RaiseAllPropertiesChanged();
            }
        }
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
                RaiseAllPropertiesChanged();
            }
        }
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
                RaiseAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Follows the Time setters: the feature's AdjustmentLevel1 is written only outside NFC3
        /// mode, and every bound property is refreshed; levels 2 to 8 repeat this.
        /// </summary>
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
                RaiseAllPropertiesChanged();
            }
        }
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
                RaiseAllPropertiesChanged();
            }
        }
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
                RaiseAllPropertiesChanged();
            }
        }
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
                RaiseAllPropertiesChanged();
            }
        }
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
                RaiseAllPropertiesChanged();
            }
        }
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
                RaiseAllPropertiesChanged();
            }
        }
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
                RaiseAllPropertiesChanged();
            }
        }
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
                RaiseAllPropertiesChanged();
            }
        }
    }
}
