using SQLite;

namespace Syrovio.TFTBackend.PersistenceService
{
    /// <summary>
    /// A device description in the catalogue: which driver it is for (Selector is GTIN-FW-HW), and the file that
    /// holds it. Osrtup files (family variants) are marked with IsOsrtup. Hash is the hash of the imported content.
    /// </summary>
    public class EcgDeviceInfo
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Indexed]
        public long Gtin { get; set; }

        [Indexed]
        public string Selector { get; set; }

        public string BasicCode { get; set; }

        public string Description { get; set; }

        public string FileName { get; set; }

        public bool IsOsrtup { get; set; }

        public string Hash { get; set; }
    }
}
