namespace Syrovio.T4TField.Messaging.Messages
{
    /// <summary>
    /// Sent when the user has picked a configuration from a list.
    /// </summary>
    public class SelectedConfigurationEvent
    {
        public SelectedConfigurationEvent(int selectedConfigurationId)
        {
            SelectedConfigurationId = selectedConfigurationId;
        }

        public int SelectedConfigurationId { get; }
    }
}
