/*
 * Upload flag for one 16-byte block, identified by its index within a page.
 */
namespace Syrovio.Bt.Core.Models
{
    public class BlockData
    {
        public int Index { get; set; }

        public bool Uploaded { get; set; }
    }
}
