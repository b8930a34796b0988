/*
 * Pairs an AppFeaturesType value with a UserPermissions value as public fields.
 */
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.Models.App
{
    public class AppFeature
    {
        public AppFeaturesType FeatureName;
        public UserPermissions Permission;
    }
}
