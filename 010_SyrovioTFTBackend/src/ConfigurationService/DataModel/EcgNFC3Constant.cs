namespace Syrovio.TFTBackend.ConfigurationService.DataModel
{
    /// <summary>
    /// A value of the device description that NFC3 screens use as a constant (limits, defaults).
    /// </summary>
    public class EcgNFC3Constant
    {
        public EcgNFC3Constant(string name, PropertyValue value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public PropertyValue Value { get; }

        public ulong IntDefaultValue => Value.IntDefaultValue;
    }
}
