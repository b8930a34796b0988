// Stand-in for SkiaSharp.Views.Maui.Controls.Hosting (UseSkiaSharp). No renderer here: nothing to register.
using Microsoft.Maui.Hosting;

namespace SkiaSharp.Views.Maui.Controls.Hosting
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>Turns the SkiaSharp views on; the stand-in has no handlers to register.</summary>
        public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder) => builder;
    }
}
