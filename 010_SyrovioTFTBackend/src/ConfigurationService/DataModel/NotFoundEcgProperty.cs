namespace Syrovio.TFTBackend.ConfigurationService.DataModel
{
    /// <summary>
    /// Stands for a property the current configuration does not have: it reads as zero and ignores writes.
    /// </summary>
    public class NotFoundEcgProperty : IEcgPropertyValue
    {
        public static readonly NotFoundEcgProperty Property = new NotFoundEcgProperty();

        private NotFoundEcgProperty()
        {
        }

        public ulong IntValue
        {
            get => 0;
            set { }
        }

        public ulong IntMinValue => 0;

        public ulong IntMaxValue => 0;

        public ulong IntOffValue => 0;

        public ulong IntDefaultValue => 0;

        public bool BoolValue
        {
            get => false;
            set { }
        }

        public ProgrammingValue ProgrammingValue
        {
            get => new ProgrammingValue(0);
            set { }
        }
    }
}
