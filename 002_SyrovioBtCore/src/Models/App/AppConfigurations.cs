/*
 * Holds app-wide configuration as a list of special users with permissions, one AppStyle and a
 * list of features; the constructor creates all three, so none start null.
 */
using System.Collections.Generic;

namespace Syrovio.Bt.Core.Models.App
{
    public class AppConfigurations
    {
        public IList<UserWithPermissions> AppSpecialUsersList { get; set; }
        public AppStyle Style { get; set; }
        public IList<AppFeature> FeaturesList { get; set; }
        

        public AppConfigurations()
        {
            AppSpecialUsersList = new List<UserWithPermissions>();
            Style = new AppStyle();
            FeaturesList = new List<AppFeature>();
        }
    }
}
