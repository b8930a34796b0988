/*
 * Exposes five presence detection settings from PD-0 (input status, level, start and end fade
 * time, hold time) as long properties. Each one is narrowed to 32 bits on read and widened to
 * ulong on write, and whether the feature is enabled is tied to the separate PD-0 enable mapping.
 */
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Helper;
using System;

namespace Syrovio.TFTBackend.DataModel.Feature
{
    public class PresenceDetectionFeature : FeatureImpl, IPresenceDetectionFeature
    {
        /// <summary>
        /// The fields are filled outside this class, and each property dereferences its field, so
        /// it fails if the field is still null.
        /// </summary>
        [EcgMapping("PD-0:Status-PDInput", isRequired: true)]
        IEcgPropertyValue _pdInputStatus;

        [EcgMapping("PD-0:PDLevel", isRequired: true)]
        IEcgPropertyValue _pdLevel;

        [EcgMapping("PD-0:StartFadeTime", isRequired: true)]
        IEcgPropertyValue _startFadeTime;

        [EcgMapping("PD-0:EndFadeTime", isRequired: true)]
        IEcgPropertyValue _endFadeTime;

        [EcgMapping("PD-0:HoldTime", isRequired: true)]
        IEcgPropertyValue _holdTime;

        public long PdInputStatus
        {
            // A stored value above 0xFFFFFFFF loses its high bits, so 0x100000002 reads as 2, and
            // a negative long on set throws OverflowException.
            get => (uint)_pdInputStatus.IntValue;
            set => _pdInputStatus.IntValue = Convert.ToUInt64(value);
        }

        public long PdLevel
        {
            get => (uint)_pdLevel.IntValue;
            set => _pdLevel.IntValue = Convert.ToUInt64(value);
        }

        public long StartFadeTime
        {
            get => (uint)_startFadeTime.IntValue;
            set => _startFadeTime.IntValue = Convert.ToUInt64(value);
        }

        public long EndFadeTime
        {
            get => (uint)_endFadeTime.IntValue;
            set => _endFadeTime.IntValue = Convert.ToUInt64(value);
        }

        public long HoldTime
        {
            get => (uint)_holdTime.IntValue;
            set => _holdTime.IntValue = Convert.ToUInt64(value);
        }

        /// <summary>
        /// There is no IsEnabledAdvanced override here, so this class does not mark Info
        /// unavailable when the PD-0 enable property is absent.
        /// </summary>
        protected override string EnabledPropertyMappingName => "PD-0:Control-PDEnable";


        public PresenceDetectionFeature(IMvxMessenger messenger, IConfigurationService configurationService)
            : base(messenger, configurationService)
        {
        }
    }
}
