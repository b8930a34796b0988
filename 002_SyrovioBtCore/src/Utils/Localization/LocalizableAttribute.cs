/*
 * Marker attribute with no data; allowed repeatedly on any target, not inherited.
 */
using System;

namespace Syrovio.Bt.Core.Utils.Localization
{
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
    public sealed class LocalizableAttribute : Attribute
    {
        public LocalizableAttribute()
        {
        }
    }
}
