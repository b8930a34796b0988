using System;
using System.Text;

namespace Syrovio.Bt.Core.Utils
{
    /// <summary>
    /// Text to bytes and back for the texts a controller stores (names, descriptions, passwords): UTF-8,
    /// a stored text ends at its first zero byte.
    /// </summary>
    public static class StringUtils
    {
        public static string BytesToString(this byte[] data)
        {
            if (data == null)
            {
                return string.Empty;
            }

            int length = Array.IndexOf(data, (byte)0);
            return Encoding.UTF8.GetString(data, 0, length < 0 ? data.Length : length);
        }

        public static byte[] StringToBytes(this string text)
        {
            return Encoding.UTF8.GetBytes(text ?? string.Empty);
        }
    }
}
