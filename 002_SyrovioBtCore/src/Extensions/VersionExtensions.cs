/*
 * Adds System.Version comparisons for minimum checks and range checks.
 */
using System;
namespace Syrovio.Bt.Core.Extensions
{
    public static class VersionExtensions
    {
        public static bool IsGreaterThanOrEqualTo(this Version version1, Version version2)
        {
            return version1.CompareTo(version2) >= 0;
        }

        /// <summary>
        /// The range is half-open, with min inclusive and max exclusive, and a null bound is left
        /// open. For example, 1.2 is in [1.0, null) but not in [1.0, 1.2).
        /// </summary>
        public static bool IsBetweenTo(this Version version, Version minVersion, Version maxVersion)
        {
            // A null version, or no bounds at all, gives false rather than true.
            if (version == null || (minVersion == null && maxVersion == null))
            {
                return false;
            }
            else if (minVersion != null && maxVersion == null)
            {
                return IsGreaterThanOrEqualTo(version, minVersion);
            }
            else if (minVersion == null && maxVersion != null)
            {
                return version.CompareTo(maxVersion) < 0;
            }
            else
            {
                return IsGreaterThanOrEqualTo(version, minVersion) && version.CompareTo(maxVersion) < 0;
            }
        }
    }
}
