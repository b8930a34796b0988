/*
 * Turns profile types into localized display names and descriptions by looking them up in three
 * tables of resource getters. Name lookups take either a ProfileType or its string key.
 * Description lookups choose a table by controller type. Every public method catches any exception
 * and falls back to the enum name or the input string, so callers always get text back. The string
 * overloads parse the key with Enum.Parse before the lookup.
 */
using System;
using System.Collections.Generic;
using Syrovio.Bt.Core.Resources;

namespace Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration
{
    public static class ProfileExtensions
    {
        /// <summary>
        /// Each entry stores a lambda rather than a string, so the AppResources property is read on
        /// each lookup instead of once when the class is initialized.
        /// </summary>
        private static readonly Dictionary<ProfileType, Func<string>> typeMapping =
            new Dictionary<ProfileType, Func<string>>
            {
                {ProfileType.SingleOffice, () => AppResources.SingleOffice},
                {ProfileType.OpenPlanOffice, () => AppResources.OpenPlanOffice},
                {ProfileType.MeetingRoom, () => AppResources.MeetingRoom},
                {ProfileType.Toilet, () => AppResources.Toilet},
                {ProfileType.Corridors, () => AppResources.Corridors},
                {ProfileType.Stairs, () => AppResources.Stairs}
            };

        /// <summary>
        /// The descriptions used for every controller type in the description lookup except
        /// LuxEyeSwitch.
        /// </summary>
        private static readonly Dictionary<ProfileType, Func<string>> typeDescriptionMapping =

            new Dictionary<ProfileType, Func<string>>
            {
                {ProfileType.SingleOffice, () => AppResources.SingleOfficeDescription},
                {ProfileType.OpenPlanOffice, () => AppResources.OpenPlanOfficeDescription},
                {ProfileType.MeetingRoom, () => AppResources.MeetingRoomDescription},
                {ProfileType.Toilet, () => AppResources.ToiletDescription},
                {ProfileType.Corridors, () => AppResources.CorridorsDescription},
                {ProfileType.Stairs, () => AppResources.StairsDescription}
            };

        /// <summary>
        /// A separate description set, used only when the controller type is LuxEyeSwitch.
        /// </summary>
        private static readonly Dictionary<ProfileType, Func<string>> typeDescriptionMappingSwitch =

             new Dictionary<ProfileType, Func<string>>
             {
                {ProfileType.SingleOffice, () => AppResources.SingleOfficeDescriptionSwitch},
                {ProfileType.OpenPlanOffice, () => AppResources.OpenPlanOfficeDescriptionSwitch},
                {ProfileType.MeetingRoom, () => AppResources.MeetingRoomDescriptionSwitch},
                {ProfileType.Toilet, () => AppResources.ToiletDescriptionSwitch},
                {ProfileType.Corridors, () => AppResources.CorridorsDescriptionSwitch},
                {ProfileType.Stairs, () => AppResources.StairsDescriptionSwitch}
             };

        public static string GetLocalizedProfileTypeName(this ProfileType type)
        {
            try
            {
                // A ProfileType with no entry raises KeyNotFoundException, which the catch turns
                // into the enum's own name.
                return typeMapping[type]();
            }
            catch (Exception)
            {
                return type.ToString();
            }
        }

        public static string GetLocalizedProfileTypeName(this string profileKey)
        {
            try
            {
                // Enum.Parse is case-sensitive, so "toilet" fails and is returned unchanged. A
                // numeric string such as "99" can parse to an undefined value; the lookup then
                // fails and the key itself comes back. A null key also ends in the catch and
                // returns null.
                return typeMapping[(ProfileType) Enum.Parse(typeof(ProfileType), profileKey)]();
            }
            catch (Exception)
            {
                return profileKey;
            }
        }


        public static string GetLocalizedProfileTypeDescription(this ProfileType profileType,
            ControllerTypes controllerType)
        {
            try
            {
                // LuxEyeSwitch reads the Switch table, and the four other listed types share the
                // general table. Any other controller type skips both lookups.
                switch (controllerType)
                {
                   case ControllerTypes.LuxEyeSwitch:
                        return typeDescriptionMappingSwitch[profileType]();
                    case ControllerTypes.LuxEye:
                    case ControllerTypes.LuxEyeMasterSlave:
                    case ControllerTypes.ProEyeKnx:
                    case ControllerTypes.PurEyeSlave:
                        return typeDescriptionMapping[profileType]();
                }
                // Unlisted controller types get an empty string rather than the profile name; only
                // a failed lookup falls back to the name.
                return string.Empty;
            }
            catch (Exception)
            {
                return profileType.ToString();
            }
        }

        public static string GetLocalizedProfileTypeDescription(this string profileKey, ControllerTypes controllerType)
        {
            try
            {
                // The inner overload catches its own lookup failures, so this outer catch only
                // handles keys that Enum.Parse rejects, and for those it returns the key itself.
                return GetLocalizedProfileTypeDescription((ProfileType) Enum.Parse(typeof(ProfileType), profileKey),
                    controllerType);
            }
            catch (Exception)
            {
                return profileKey;
            }
        }
    }
}
