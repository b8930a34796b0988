/*
 * Picks where the HCL-enabled state is read from, based on the app type and the firmware version.
 */
namespace Syrovio.Bt.Core.Workaround
{
    using ControllerCommunication.BleParameters;
    using ControllerCommunication.Controller;
    using Models.Enums;
    using System;

    public static class WorkaroundFw
    {
        public static bool HclManager_IsHclEnabled(HclForegroundState hclForegroundState, HclCurvesTimersManager hclManager, Version ver)
        {
            var hclMinVer = new Version("3.3.14");
            // `Version` compares component by component, so 3.3.9 counts as lower than 3.3.14. A
            // user app on firmware like that treats HCL as enabled only when the foreground state
            // is `Run`; in every other case the manager's flag is returned.
            if (Syrovio.IsUserApp && ver < hclMinVer)
            {
                return hclForegroundState == HclForegroundState.Run;
            }
            else
            {
                return hclManager.IsHclEnabled;
            }
        }

        public static int SwitchOnLevelMinLelev_ForFwPatch(GroupIdType gpId)
        {
            return 1;
        }
    }
}
