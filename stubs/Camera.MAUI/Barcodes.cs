// Stand-in for Camera.MAUI (barcode options and results).
using System.Collections.Generic;

namespace Camera.MAUI
{
    /// <summary>The barcode formats a decoder can look for (the names ZXing gives them).</summary>
    public enum BarcodeFormat
    {
        DATA_MATRIX
    }

    /// <summary>What a decoder looks for.</summary>
    public class BarcodeDecodeOptions
    {
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();

        public bool ReadMultipleCodes { get; set; }

        public bool TryHarder { get; set; }
    }

    /// <summary>A barcode found in a frame.</summary>
    public class BarcodeResult
    {
        public string Text { get; set; }
    }

    /// <summary>Reads barcodes from an encoded image (PNG, JPEG, ...).</summary>
    public interface IBarcodeDecoder
    {
        void SetDecodeOptions(BarcodeDecodeOptions options);

        BarcodeResult[] Decode(byte[] image);
    }

    /// <summary>Types the ZXing decoder hands out.</summary>
    public static class ZXingHelper
    {
        /// <summary>Arguments of <see cref="CameraView.BarcodeDetected"/>.</summary>
        public class BarcodeEventArgs : System.EventArgs
        {
            public BarcodeResult[] Result { get; set; }
        }
    }
}
