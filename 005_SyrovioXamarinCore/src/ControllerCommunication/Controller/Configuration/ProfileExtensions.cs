/*
 * Turns profile types, or their names as strings, into localised display names and descriptions.
 * Three static dictionaries map each profile to a lambda that reads an AppResources entry. The
 * description lookup chooses the Switch-specific or the general dictionary by controller type.
 * Every method catches any exception and returns a plain fallback string instead of throwing.
 */
using System;
using System.Collections.Generic;
using Syrovio.Xamarin.Core.Resources;

namespace Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration
{
    public static class ProfileExtensions
    {
        public static string GetLocalizedProfileTypeName(this ProfileType type)
        {
            try
            {
                // An enum value with no dictionary entry throws KeyNotFoundException, and the
                // catch turns it into the enum's own name.
                return ProfileExtensions.typeMapping[type]();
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
                // Enum.Parse is case-sensitive here and also accepts numeric text. "Toilet"
                // resolves normally, while "99" parses to an undefined value, misses the
                // dictionary and comes back as "99". Null or an unknown name also returns the key
                // as given.
                return ProfileExtensions.typeMapping[(ProfileType)Enum.Parse(typeof(ProfileType), profileKey)]();
            }
            catch (Exception)
            {
                return profileKey;
            }
        }
        
        public static string GetLocalizedProfileTypeDescription(this ProfileType profileType, ControllerType controllerType)
        {
            try
            {
                // Switch uses the Switch-specific texts, the three S1x types share the general
                // texts, and any other controller type gets an empty string rather than an
                // exception.
                switch (controllerType)
                {
                    case ControllerType.Switch:
                        return ProfileExtensions.typeDescriptionMappingSwitch[profileType]();
                    case ControllerType.S11GardenLight:
                    case ControllerType.S12TunableWhiteLight:
                    case ControllerType.S13TunableWhiteMax:
                        return ProfileExtensions.typeDescriptionMapping[profileType]();
                    default:
                        return string.Empty;
                }
            }
            catch (Exception)
            {
                // The fallback is the controller type's name, not the profile name as in the name
                // lookups.
                return controllerType.ToString();
            }
        }

        public static string GetLocalizedProfileTypeDescription(this string profileKey, ControllerType controllerType)
        {
            try
            {
                var profileType = (ProfileType)Enum.Parse(typeof(ProfileType), profileKey);

                // The called overload catches its own lookup errors, so the catch below sees only
                // failures to parse profileKey.
                return ProfileExtensions.GetLocalizedProfileTypeDescription(profileType, controllerType);
            }
            catch (Exception)
            {
                return profileKey;
            }
        }
        
        /// <summary>
        /// The lambdas defer the resource read to each lookup instead of fixing the text when the
        /// class is initialised.
        /// </summary>
        private static readonly Dictionary<ProfileType, Func<string>> typeMapping = new Dictionary<ProfileType, Func<string>>
        {
            { ProfileType.SingleOffice, () => AppResources.SingleOffice },
            { ProfileType.OpenPlanOffice, () => AppResources.OpenPlanOffice },
            { ProfileType.MeetingRoom, () => AppResources.MeetingRoom },
            { ProfileType.Toilet, () => AppResources.Toilet },
            { ProfileType.Corridors, () => AppResources.Corridors },
            { ProfileType.Stairs, () => AppResources.Stairs },
        };

        /// <summary>
        /// General descriptions, used for the S11GardenLight, S12TunableWhiteLight and
        /// S13TunableWhiteMax controller types.
        /// </summary>
        private static readonly Dictionary<ProfileType, Func<string>> typeDescriptionMapping = new Dictionary<ProfileType, Func<string>>
        {
            { ProfileType.SingleOffice, () => AppResources.SingleOfficeDescription },
            { ProfileType.OpenPlanOffice, () => AppResources.OpenPlanOfficeDescription },
            { ProfileType.MeetingRoom, () => AppResources.MeetingRoomDescription },
            { ProfileType.Toilet, () => AppResources.ToiletDescription },
            { ProfileType.Corridors, () => AppResources.CorridorsDescription },
            { ProfileType.Stairs, () => AppResources.StairsDescription },
        };

        /// <summary>
        /// Switch-specific descriptions; both description dictionaries cover the same six profiles
        /// as typeMapping.
        /// </summary>
        private static readonly Dictionary<ProfileType, Func<string>> typeDescriptionMappingSwitch = new Dictionary<ProfileType, Func<string>>
        {
            { ProfileType.SingleOffice, () => AppResources.SingleOfficeDescriptionSwitch },
            { ProfileType.OpenPlanOffice, () => AppResources.OpenPlanOfficeDescriptionSwitch },
            { ProfileType.MeetingRoom, () => AppResources.MeetingRoomDescriptionSwitch },
            { ProfileType.Toilet, () => AppResources.ToiletDescriptionSwitch },
            { ProfileType.Corridors, () => AppResources.CorridorsDescriptionSwitch },
            { ProfileType.Stairs, () => AppResources.StairsDescriptionSwitch },
        };
    }
}
