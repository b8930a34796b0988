namespace Syrovio.T4TField.Maui.Enum
{
    /// <summary>
    /// Provides the two operation possibilities when communicating with a driver
    /// </summary>
    public enum ProgrammingType
    {
        /// <summary>
        /// Type of operation: Read something from the driver
        /// </summary>
        Read,

        /// <summary>
        /// Type of operation: Write something to the driver
        /// </summary>
        Write,
    }
}
