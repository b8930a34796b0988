/*
 * An HclPoint tagged with a point type; the base constructor first loads the invalid point, which
 * the object initializer then overwrites.
 */
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.Models.HCL
{
    public class HclBasicPoint : HclPoint
    {
        public HclBasicPointsConfigurationItems PointType;

        public HclBasicPoint(HclBasicPointsConfigurationItems pointType)
        {
            this.PointType = pointType;
        }
    }
}
