using System;
using System.Linq;

namespace Syrovio.Xamarin.Core.ControllerCommunication
{
  public static class BitUtils
  {

    /// <summary>
    ///   Sets a bit at a given position to 1
    /// </summary>
    /// <param name="data">Parameter data type Byte</param>
    /// <param name="bitIndex">Position index in bits from 0 - 7</param>
    /// <returns>
    ///   returns data with 'bitIndex' Bit = 1
    /// </returns>
    public static byte SetBit(byte data, byte bitIndex)
    {
      if (bitIndex < 8)
      {
        data |= (byte)(1 << bitIndex);
      }
      return data;
    }

    /// <summary> 
    ///   Resets a bit at a given position to 0
    /// </summary>
    /// <param name="data"> Parameter data type Byte</param>
    /// <param name="bitIndex">Position index in bits from 0 - 7</param>
    /// <returns>
    ///   returns data with 'bitIndex' bit = 0
    /// </returns>
    public static byte ResetBit(byte data, byte bitIndex)
    {
      if (bitIndex < 8)
      {
        data &= (byte)~(1 << bitIndex);
      }
      return data;
    }

    /// <summary>
    ///   Toggles a bit at a given position
    /// </summary>
    /// <param name="data"> Parameter data type Byte</param>
    /// <param name="bitIndex">Position index in bits from 0 - 7</param>
    /// <returns>
    ///   returns data with 'bitIndex' bit inverted
    /// </returns>
    public static byte ToggleBit(byte data, byte bitIndex)
    {
      if (bitIndex < 8)
      {
        data ^= (byte)(1 << bitIndex);
      }
      return data;
    }


    /// <summary>
    ///   Get the Bit at a given position with 0 = false and 1 = true.
    /// </summary>
    /// <param name="data">Parameter data type Byte</param>
    /// <param name="bitIndex">Position index in bits from 0-7</param>
    /// <returns>
    ///   Boolean: true or false.
    /// </returns>
    public static bool IsBitSet(byte data, byte bitIndex)
    {
      return (data & (1 << bitIndex)) != 0;
    }

  }
}
