/*
 * A description property whose value members pass straight through to its PropertyValue, so the
 * property and its value object share one state. Value must be set before any of these members is
 * read; otherwise they throw NullReferenceException.
 */
namespace Syrovio.TFTBackend.ConfigurationService.DataModel
{
    /// <summary>
    /// One property of a device description: its name, value, place on the tag and write permission.
    /// </summary>
    public class EcgProperty : IEcgPropertyValue
    {
        public enum PwdClassType
        {
            None,
            Service,
            Master
        }

        public string PropertyName { get; set; }

        public PropertyValue Value { get; set; }

        public Allocation Allocation { get; set; }

        public bool ReadOnly { get; set; }

        public int PermissionIndex { get; set; }

        public PwdClassType PwdClass { get; set; }

        /// <summary>
        /// Setting IntValue on an array value keeps the array's length, because
        /// PropertyValue.IntValue rebuilds an array of the same size.
        /// </summary>
        public ulong IntValue
        {
            get => Value.IntValue;
            set => Value.IntValue = value;
        }

        public ulong IntMinValue => Value.IntMinValue;

        public ulong IntMaxValue => Value.IntMaxValue;

        public ulong IntOffValue => Value.IntOffValue;

        public ulong IntDefaultValue => Value.IntDefaultValue;

        public bool BoolValue
        {
            get => Value.BoolValue;
            set => Value.BoolValue = value;
        }

        public ProgrammingValue ProgrammingValue
        {
            get => Value.ProgrammingValue;
            set => Value.ProgrammingValue = value;
        }

        /// <summary>
        /// Uses the value's own format; for example, a Scale value shows its scaled number, not the
        /// raw one.
        /// </summary>
        public override string ToString() => PropertyName + "=" + Value;
    }
}
