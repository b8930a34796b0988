// Stand-in for Camera.MAUI (UseMauiCameraView).
using Microsoft.Maui.Hosting;

namespace Camera.MAUI
{
    public static class AppBuilderExtensions
    {
        /// <summary>Turns the camera view on; the stand-in needs no handler.</summary>
        public static MauiAppBuilder UseMauiCameraView(this MauiAppBuilder builder) => builder;
    }
}
