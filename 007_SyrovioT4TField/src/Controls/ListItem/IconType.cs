namespace Syrovio.T4TField.Controls.ListItem
{
    /// <summary>
    /// Specifies the size of an icon in a list item.
    /// </summary>
    public enum IconType
    {
        /// <summary>
        /// Small icon.
        /// </summary>
        SmallIcon,

        /// <summary>
        /// Medium icon.
        /// </summary>
        MediumIcon,

        /// <summary>
        /// Big icon.
        /// </summary>
        BigIcon,
    }
}
