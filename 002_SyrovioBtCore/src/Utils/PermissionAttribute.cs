/*
 * Attribute that lists the allowed app types. A null or empty list grants permission, and
 * otherwise the current Syrovio.AppType must be in the list.
 */
using System;
using System.Linq;
using Syrovio.Bt.Core.Contracts;

namespace Syrovio.Bt.Core.Utils
{
    public class PermissionAttribute : Attribute
    {
        public PermissionAttribute(params AppType[] allowedTypes)
        {
            AllowedTypes = allowedTypes;
        }

        AppType[] AllowedTypes { get; set; }

        public bool IsPermissionGranted => (AllowedTypes == null || AllowedTypes.Length == 0 ||
                                            AllowedTypes.Contains(Syrovio.AppType));
    }
}
