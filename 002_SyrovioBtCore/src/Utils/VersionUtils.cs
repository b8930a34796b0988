/*
 * Builds a new Version holding only Major and Minor, or also build, or also build and revision,
 * depending on the requested level.
 */
using System;

namespace Syrovio.Bt.Core.Utils
{
    public static class VersionUtils
    {
        /// <summary>
        /// 规范化版本号.
        /// 将 build 和 revision 编号中的未定义值变为0
        /// </summary>
        /// <returns>The version.</returns>
        /// <param name="ver">Ver.</param>
        public static Version ToVersion(this Version ver, int level = 2)
        {
            var build = ver.Build == -1 ? 0 : ver.Build;
            var revision = ver.Revision == -1 ? 0 : ver.Revision;
            switch (level)
            {
                case 2: return new Version(ver.Major, ver.Minor);
                case 3: return new Version(ver.Major, ver.Minor, build);
                case 4: return new Version(ver.Major, ver.Minor, build, revision);
            }
            // Any other level falls back to Major.Minor, the same as level 2.
            return new Version(ver.Major, ver.Minor);
        }
    }
}
