// Stand-in for ZXing.Net.Maui.Controls (UseBarcodeReader). The app reads codes through Camera.MAUI; nothing here draws a reader.
using Microsoft.Maui.Hosting;

namespace ZXing.Net.Maui.Controls
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>Turns the barcode reader views on; the stand-in has none to register.</summary>
        public static MauiAppBuilder UseBarcodeReader(this MauiAppBuilder builder) => builder;
    }
}
