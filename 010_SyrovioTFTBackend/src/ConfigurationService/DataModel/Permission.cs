namespace Syrovio.TFTBackend.ConfigurationService.DataModel
{
    /// <summary>
    /// A permission of the device description: its name and the bit it has in the permission masks.
    /// </summary>
    public class Permission
    {
        public Permission(string key, string value)
        {
            Key = key;
            Value = int.Parse(value);
        }

        public string Key { get; }

        public int Value { get; }
    }
}
