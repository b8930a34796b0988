/*
 * One 4-byte tag block with flags for written, to-be-read and failed; ToString shows them as W, R
 * and ERR! around the four byte values.
 */
using System;

namespace Syrovio.TFTBackend.Nfc1.TagStructures
{
    public class TagBlock
    {

      public byte[] Data = new byte[4];

      public bool Written = false;
      public bool Read = false;
      public bool Error = false;
      public override String ToString()
      {
         return (Written ? "W" : "") + (Read ? "R " : " ") + String.Format("{0}, {1}, {2}, {3}", Data[0], Data[1], Data[2], Data[3], Written) + (Error ? " ERR!" : "");
      }

     }
}
