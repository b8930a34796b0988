/*
 * Edits the switch-on light level for the whole controller or for one group, reusing the
 * light-level editing of its base class. The target group in Parameters decides which
 * configuration parameter is written: a single byte for all groups, or one element of a per-group
 * byte array. Cleanup tells the caller by invoking OnClose with true.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Models.Enums;
using System.Threading.Tasks;
using Syrovio.Bt.Core.Workaround;

namespace Syrovio.Bt.Core.ViewModels
{
    public class SwitchOnLevelViewModel : LightLevelViewModel
    {
        public int MinDimValue { get; set; }
        public int MaxDimValue { get; set; }

        public SwitchOnLevelViewModel(ILightingControlService lightingControlService)
            : base(lightingControlService)
        {
            Title = Resources.AppResources.SwitchOnLevel;
        }

        private PcsParameter SwitchOnLevel
        {
            get
            {
                if (Parameters.TargetGroupId == GroupIdType.GroupIdAll)
                    return ActiveController.Configuration.ConfigParameters.SwitchOnLevel;
                else
                    return ActiveController.Configuration.ConfigParameters.SwitchOnLevelGroups;
            }
        }

        public override void Start()
        {
            base.Start();

            // The group number is added to the title as a byte, for example " - Group 2".
            if (Parameters.TargetGroupId != GroupIdType.GroupIdAll)
                Title += " - Group " + (byte)Parameters.TargetGroupId;

            // The lower bound comes from a firmware helper that depends on the target group, while
            // the upper bound is fixed at 100.
            MinDimValue = WorkaroundFw.SwitchOnLevelMinLelev_ForFwPatch(Parameters.TargetGroupId);
            MaxDimValue = 100;
        }

        public override Task Cleanup()
        {
            Parameters.OnClose?.Invoke(true);
            return base.Cleanup();
        }

        protected override Task<bool> SaveImplAsync()
        {
            if (Parameters.TargetGroupId != GroupIdType.GroupIdAll)
            {
                var pcsSwitchParamsPerGroup = ((PcsParameter<byte[]>)SwitchOnLevel);
                // Group ids map to 0-based array slots, so group 3 writes index 2. The array is
                // changed in place, and then the whole parameter is sent.
                pcsSwitchParamsPerGroup.Value[(byte)Parameters.TargetGroupId - 1] = (byte)LightLevel;
                return pcsSwitchParamsPerGroup.SetAsync();
            }
            else
            {
                return ((PcsParameter<byte>)SwitchOnLevel).SetAsync((byte)LightLevel);
            }

        }
    }
}
