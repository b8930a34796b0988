/*
 * An attribute that holds no data and may be put on any target, repeated, and not inherited by
 * derived types.
 */
using System;

namespace Syrovio.Xamarin.Core.Common.Models
{
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
    public sealed class LocalizableAttribute : Attribute
    {
        public LocalizableAttribute()
        {}
    }
}
