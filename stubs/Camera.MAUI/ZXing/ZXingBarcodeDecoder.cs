// Stand-in for Camera.MAUI.ZXing (ZXingBarcodeDecoder): decodes the image with SkiaSharp and reads it with ZXing.Net.
using System;
using System.Linq;
using SkiaSharp;
using ZXing;
using ZXing.Common;

namespace Camera.MAUI.ZXing
{
    /// <summary>Finds barcodes in an image through ZXing.Net.</summary>
    public class ZXingBarcodeDecoder : IBarcodeDecoder
    {
        private readonly BarcodeReaderGeneric reader = new BarcodeReaderGeneric();
        private bool readMultiple;

        public void SetDecodeOptions(BarcodeDecodeOptions options)
        {
            this.reader.Options = new DecodingOptions
            {
                TryHarder = options.TryHarder,
                PossibleFormats = options.PossibleFormats.Select(f => Enum.Parse<global::ZXing.BarcodeFormat>(f.ToString())).ToList(),
            };
            this.readMultiple = options.ReadMultipleCodes;
        }

        public BarcodeResult[] Decode(byte[] image)
        {
            using var bitmap = SKBitmap.Decode(image);
            if (bitmap == null)
            {
                return Array.Empty<BarcodeResult>();
            }

            using var rgba = bitmap.Copy(SKColorType.Rgba8888);
            var source = new RGBLuminanceSource(rgba.Bytes, rgba.Width, rgba.Height, RGBLuminanceSource.BitmapFormat.RGBA32);
            var results = this.readMultiple ? this.reader.DecodeMultiple(source) : new[] { this.reader.Decode(source) };
            return (results ?? Array.Empty<Result>())
                .Where(r => r != null)
                .Select(r => new BarcodeResult { Text = r.Text })
                .ToArray();
        }
    }
}
