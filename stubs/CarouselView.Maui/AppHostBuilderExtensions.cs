// Stand-in for CarouselView.Maui (UseMauiCarouselView).
using Microsoft.Maui.Hosting;

namespace CarouselView.Maui
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>Turns the carousel on; the stand-in draws through ContentView and needs no handler.</summary>
        public static MauiAppBuilder UseMauiCarouselView(this MauiAppBuilder builder) => builder;
    }
}
