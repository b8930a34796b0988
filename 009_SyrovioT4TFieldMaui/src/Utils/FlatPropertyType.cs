namespace Syrovio.T4TField.Maui.Utils
{
    /// <summary>
    /// Types of entries for flat property tables.
    /// </summary>
    public enum FlatPropertyType
    {
        /// <summary>
        /// Display a title.
        /// </summary>
        Title,

        /// <summary>
        /// Display a key value pair.
        /// </summary>
        KeyValue
    }
}
