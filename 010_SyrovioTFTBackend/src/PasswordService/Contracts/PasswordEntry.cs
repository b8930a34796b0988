using SQLite;

namespace Syrovio.TFTBackend.PasswordService.Contracts
{
    /// <summary>
    /// A stored service password with its label. The password is kept as its four bytes, most significant first.
    /// </summary>
    public class PasswordEntry
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Label { get; set; }

        public byte PasswordByte1 { get; set; }

        public byte PasswordByte2 { get; set; }

        public byte PasswordByte3 { get; set; }

        public byte PasswordByte4 { get; set; }

        public uint Password() => ((uint)PasswordByte1 << 24) | ((uint)PasswordByte2 << 16) | ((uint)PasswordByte3 << 8) | PasswordByte4;
    }
}
