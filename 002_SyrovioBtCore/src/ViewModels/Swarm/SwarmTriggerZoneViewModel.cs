/*
 * Lets the user choose which zones belong to a motion trigger, kept as a 32-bit mask, and returns
 * that mask through the caller's OnClose callback. Start reads the Parameter object the opener
 * supplied and seeds ZoneId and the mask. Each change to the mask refreshes the bindings and
 * restarts a one-shot 5-second timer whose callback posts the current mask. Close and Suspended
 * cancel the pending timer and post the mask once more, so the caller gets the final selection
 * even if the timer never fired.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Exceptions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.Views.Common;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.Swarm
{
    [Permission(AppType.Config)]
    public class SwarmTriggerZoneViewModel : ConnectionBaseViewModel
    {
        #region Data Members
        /// <summary>
        /// Preset masks for the two commands: None clears all 32 bits and All sets all 32 bits.
        /// TotalZonesSelected still counts only the bits that _bitMaskGroup keeps.
        /// </summary>
        private enum ZonesSelecteds : uint
        {
            None = 0b_00000000_00000000_00000000_00000000u, 
            All = 0b_11111111_11111111_11111111_11111111u
        }
        #endregion

        #region Properties

        protected Parameter Parameters;

        #region Properties subscribed


        /// <summary>
        /// To store the label binding.
        /// </summary>
        public string TotalZonesSelected
        {
            // Counts the set bits after ANDing the mask with _bitMaskGroup, so bits outside the
            // group never add to the number. The denominator is the fixed literal 20 and is not
            // derived from the mask.
            get { return $"{(TriggerZones & _bitMaskGroup).BitCounter()} / {20}"; }
        }

        /// <summary>
        /// To store the binding with the zone identifier.
        /// </summary>
        public byte ZoneId { get; private set; }

        private uint _triggerZones;
        /// <summary>
        /// Getter/Setter for the bin mask, that represents the mapping
        /// of the zones to a particular motion trigger. if set__bit<idx> then
        /// zone<idx> is triggered
        /// </summary>
        public uint TriggerZones
        {
            get => _triggerZones;
            set
            {
                // An equal value returns early, so assigning the same mask again raises no events
                // and does not restart the auto-save countdown.
                if (_triggerZones != value)
                {
                    _triggerZones = value;
                    RaisePropertyChanged(() => TriggerZones);
                    RaisePropertyChanged(() => TotalZonesSelected);
                    StartAutoSave();
                }
            }
        }

        /// <summary>
        /// Unselect all zones for the motion trigger selected
        /// </summary>
        public ICommand CmdUnselectAll
        {
            get
            {
                return new Command(() =>
                {
                    OnSelectionTriggerZones(ZonesSelecteds.None);
                });
            }
        }

        /// <summary>
        /// Select all zones for the motion trigger selected
        /// </summary>
        public ICommand CmdSelectAll
        {
            get
            {
                return new Command(() =>
                {
                    OnSelectionTriggerZones(ZonesSelecteds.All);
                });
            }
        }

        private void OnSelectionTriggerZones(ZonesSelecteds selection)
        {
            // This assignment starts auto-save only when the value changes. The explicit raises
            // below refresh the view even when the mask already held this value and the setter
            // raised nothing.
            TriggerZones = (uint) selection;
            // refresh all bindings with the current values
            RaisePropertyChanged(() => TriggerZones);
            RaisePropertyChanged(()=>TotalZonesSelected);
        }
        #endregion Properties subscribed

        #endregion Properties


        #region Data Members
        private readonly uint _bitMaskGroup = 0xFFFFFFFF;
        #endregion

        #region Ctor

        public SwarmTriggerZoneViewModel()
        {
            Title = AppResources.SwarmMenuTitle;

            _bitMaskGroup = BitUtils.GenerateBitmask32(20);
        }
        #endregion Ctor

        #region Methods

        #region Life cycle

        public override void Start()
        {
            base.Start();

            try
            {
                // ClassParameter must be a Parameter. With any other type the cast yields null,
                // Init then throws, and the exception is logged and rethrown.
                Parameters = ClassParameter as Parameter;

                Init();
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(Start), ex);
                throw;
            }
        }

        public async override Task<bool> Close()
        {
            // Cancels a pending auto-save before the final post below.
            StopAutoSave();
            // post the result
            Parameters.OnClose?.Invoke(TriggerZones);
            return await base.Close();
        }

        public override void Suspended()
        {
            StopAutoSave();
            // post the result
            Parameters.OnClose?.Invoke(TriggerZones);
            base.Suspended();
        }
        #endregion

        private void Init()
        {
            ZoneId = Parameters.ZoneId;
            // Assigns through the setter. A nonzero incoming mask differs from the initial 0, so
            // opening the page raises change events and schedules an auto-save 5 s later.
            TriggerZones = Parameters.TriggerZones;
        }

        #region Auto-save Timer mechanics
        /// <summary>
        /// Auto-save timer, to avoid an explicit activation from 
        /// the user to store the selection
        /// </summary>
        private System.Threading.Timer _autoSaveTimer;

        public void StartAutoSave()
        {
            StopAutoSave();
            // A due time of 5000 ms with period -1 (Timeout.Infinite) makes the timer fire once.
            // The previous timer is disposed first, so a save happens 5 s after the last edit, not
            // after the first one.
            _autoSaveTimer = new System.Threading.Timer(AutoSaveTimer_Callback, null, 5000, -1);
        }

        private void StopAutoSave()
        {
            _autoSaveTimer?.Dispose();
        }

        private void AutoSaveTimer_Callback(object state)
        {
            IsBusy = true;
            Parameters.OnClose?.Invoke(TriggerZones);
            IsBusy = false;
        }
        #endregion Auto-save Timer mechanics

        #endregion Methods

        #region Nested class (public)
        /// <summary>
        /// Defines what the opener passes in and gets back. ZoneId and TriggerZones seed the page,
        /// and OnClose receives the mask on auto-save, on close and on suspend. A null OnClose is
        /// skipped.
        /// </summary>
        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal) { }
            public Action<uint> OnClose { get; set; }
            public byte ZoneId { get; set; }
            public uint TriggerZones { get; set; }
        }
        #endregion
    }
}
