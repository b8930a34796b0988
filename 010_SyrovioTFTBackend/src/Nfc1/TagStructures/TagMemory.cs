/*
 * Byte-addressable 512-byte image of an NFC1 tag, stored as 128 four-byte TagBlocks.
 */
namespace Syrovio.TFTBackend.Nfc1.TagStructures
{
    public class TagMemory
    {

        public TagBlock[] tagBlocks;

        public TagMemory()
        {
            tagBlocks = new TagBlock[128];

            for (int i = 0; i < tagBlocks.Length; i++)
            {
                tagBlocks[i] = new TagBlock();
            }
        }

        /// <summary>
        /// Address &gt;&gt; 2 picks the block and address &amp; 3 the byte, so address 13 is block
        /// 3, byte 1. The setter ignores addresses outside 0 to 511 and marks the block Written;
        /// the getter has no such check.
        /// </summary>
        public byte this[int address]
        {
            get
            {
                int block = address >> 2;
                int data = address & 0x03;
                return tagBlocks[block].Data[data];
            }
            set
            {
                const int TagSize = 256 * 2;

                if ((address >= 0) && (address < TagSize))
                {
                    int block = address >> 2;
                    int data = address & 0x03;
                    tagBlocks[block].Data[data] = value;
                    tagBlocks[block].Written = true;
                }
            }
        }

        public void Merge(byte[] data, int address)
        {
            for (int i = 0; i < data.Length; i++)
            {
                this[(i + address)] = data[i];
            }
        }

        /// <summary>
        /// Clears the masked bits, then ORs in data without masking it: 0xF0 with mask 0x0F and
        /// data 0x05 becomes 0xF5.
        /// </summary>
        public void Merge(byte data, int address, int bitmask)
        {
            byte value = this[address];
            value &= (byte)~bitmask;
            value |= data;
            this[address] = value;
        }
    }

}
