/*
 * Describes one bit field of the tag image by its length, byte offset and bit offset, along with
 * readable and visible flags, and holds the field's current value. The Value setter masks any
 * assigned number to LengthInBits, so bits above the field width are dropped.
 */
using System;

namespace Syrovio.TFTBackend.Nfc3.TagStructures
{
    public class TagField
    {
        public int LengthInBits { get; set; }
        public int OffsetInBytes { get; set; }
        public int OffsetInBits { get; set; }

        public bool IsReadable { get; set; }
        public bool IsVisible { get; set; }
        private UInt64 internalValue;
        public UInt64 Value
        {
            get
            {
                return internalValue;
            }
            set
            {
                // Example: with LengthInBits 4, assigning 0x1F stores 0xF. The mask uses the
                // length at the time of assignment, so changing LengthInBits later does not
                // re-mask the stored value.
                UInt64 number = this.LengthInBits >= 64 ? UInt64.MaxValue : (UInt64)Math.Pow(2, this.LengthInBits) - 1; // equal to Math.Pow(2,LengthInBits) -1
                internalValue = value & number;
            }
        }

        /// <summary>
        /// LengthInBits stays 0 here, so any Value assigned before a length is set is masked to 0.
        /// </summary>
        public TagField() { }

        /// <summary>
        /// LengthInBits is set before Value so that the initial value is masked to the right width.
        /// </summary>
        public TagField(int lengthInBits, int offsetInBytes, bool isReadable, bool isvisible, UInt64 value = 0)
        {
            LengthInBits = lengthInBits;
            OffsetInBytes = offsetInBytes;
            IsReadable = isReadable;
            OffsetInBits = 0;
            IsVisible = isvisible;
            Value = value;
        }

        public TagField(int lengthInBits, int offsetInBytes, int offsetInBits, bool isReadable, bool isvisible, UInt64 value = 0)
        {
            LengthInBits = lengthInBits;
            OffsetInBytes = offsetInBytes;
            OffsetInBits = offsetInBits;
            IsReadable = isReadable;
            IsVisible = isvisible;
            Value = value;
        }


    }


}
