/*
 * Attribute listing the app types allowed; permission is granted when none are listed or the
 * running app type is among them.
 */
using Syrovio.Xamarin.Core.Common.Contracts;
using System;
using System.Linq;

namespace Syrovio.Xamarin.Core.Utils
{
    public class PermissionAttribute : Attribute
    {
        public PermissionAttribute(params AppType[] allowedTypes)
        {
            AllowedTypes = allowedTypes;
        }

        private AppType[] AllowedTypes { get; set; }

        public bool IsPermissionGranted => AllowedTypes == null || AllowedTypes.Length == 0 || AllowedTypes.Contains(Syrovio.AppType);
    }
}
