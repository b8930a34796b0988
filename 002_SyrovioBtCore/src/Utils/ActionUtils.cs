/*
 * Maps each value of the Mucota action-type enumeration to two fixed strings: a short title and a
 * longer underscore-joined description. The two extension methods are independent switches over
 * the same nine cases and share no state. Any value without a case falls through to "Unknown". A
 * new action type needs a case in both switches, or it reads "Unknown" in one or both places.
 */
using System;
using System.ComponentModel;

namespace Syrovio.Bt.Core.Utils
{
    public static class ActionUtils
    {
        /// <summary>
        /// Convert Mucota action to title for drawing
        /// </summary>
        /// <param name="actionType">Action type</param>
        /// <returns>Title of action</returns>
        public static string ConvertMucotaActionToTitle(this ViewModels.Mucota.MucotaActionModel.ActionTypes actionType)
        {
            // Called as an extension, e.g. ActionTypes.EnableLr.ConvertMucotaActionToTitle()
            // returns "Enable LR"; titles stay short, while the description for the same value is
            // "Enable_LR".
            switch(actionType)
            {
                case ViewModels.Mucota.MucotaActionModel.ActionTypes.UpgradeFw:
                    return "Upgrade";
                case ViewModels.Mucota.MucotaActionModel.ActionTypes.ResetToFactoryDefault:
                    return "Default";
                case ViewModels.Mucota.MucotaActionModel.ActionTypes.UploadConfigurations:
                    return "Upload";
                case ViewModels.Mucota.MucotaActionModel.ActionTypes.EnableLr:
                    return "Enable LR";
                case ViewModels.Mucota.MucotaActionModel.ActionTypes.SetAdminPassword:
                    return "Set admin pass";
                case ViewModels.Mucota.MucotaActionModel.ActionTypes.SetUserPassword:
                    return "Set user pass";
                case ViewModels.Mucota.MucotaActionModel.ActionTypes.UseAddressOfDrivers:
                    return "Read DA";
                case ViewModels.Mucota.MucotaActionModel.ActionTypes.UseColorTempInfoOfDrivers:
                    return "Read CCT";
                case ViewModels.Mucota.MucotaActionModel.ActionTypes.SynchronizeRTC:
                    return "Sync RTC";
                // Reached for any value without a case, including an integer cast to the enum that
                // matches no member; no exception is thrown.
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Convert Mucota action to description for drawing
        /// </summary>
        /// <param name="actionType">Action type</param>
        /// <returns>Description of action</returns>
        public static string ConvertMucotaActionToDescription(this ViewModels.Mucota.MucotaActionModel.ActionTypes actionType)
        {
            // Same cases in the same order as the title switch; the strings join words with
            // underscores, e.g. SetAdminPassword gives "Set_ADMIN_pass" here and "Set admin pass"
            // as a title.
            switch (actionType)
            {
                case ViewModels.Mucota.MucotaActionModel.ActionTypes.UpgradeFw:
                    return "Upgrade_FW";
                case ViewModels.Mucota.MucotaActionModel.ActionTypes.ResetToFactoryDefault:
                    return "Reset_to_factory_default";
                case ViewModels.Mucota.MucotaActionModel.ActionTypes.UploadConfigurations:
                    return "Upload_parameters";
                case ViewModels.Mucota.MucotaActionModel.ActionTypes.EnableLr:
                    return "Enable_LR";
                case ViewModels.Mucota.MucotaActionModel.ActionTypes.SetAdminPassword:
                    return "Set_ADMIN_pass";
                case ViewModels.Mucota.MucotaActionModel.ActionTypes.SetUserPassword:
                    return "Set_USER_pass";
                case ViewModels.Mucota.MucotaActionModel.ActionTypes.UseAddressOfDrivers:
                    return "Use_address_of_the_drivers";
                case ViewModels.Mucota.MucotaActionModel.ActionTypes.UseColorTempInfoOfDrivers:
                    return "Use_color_temp_info_of_the_drivers";
                case ViewModels.Mucota.MucotaActionModel.ActionTypes.SynchronizeRTC:
                    return "Synchronize_the_RTC";
                // Same fallback text as the title method, so an unmapped value reads "Unknown" in
                // both.
                default:
                    return "Unknown";
            }
        }
    }
}
