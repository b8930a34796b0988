namespace Syrovio.TFTBackend.BaseTypes
{
    /// <summary>
    /// A GS1 Global Trade Item Number.
    /// </summary>
    public class Gtin
    {
        public Gtin(long gtinValue)
        {
            GtinValue = gtinValue;
        }

        public long GtinValue { get; }

        public override string ToString() => GtinValue.ToString();
    }
}
