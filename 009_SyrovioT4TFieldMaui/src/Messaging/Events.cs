using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using static Syrovio.TFTBackend.LocationService.EcgLocation;

namespace Syrovio.T4TField.Messaging.Events
{
    /// <summary>
    /// Sent (WeakReferenceMessenger) when the user picks an astro-dim mode in the carousel header.
    /// </summary>
    public class SelectedAstroModeEvent
    {
        public SelectedAstroModeEvent(AstroDimMode mode)
        {
            Mode = mode;
        }

        public AstroDimMode Mode { get; }
    }

    /// <summary>
    /// Sent when the user picks the location of the astro-dim schedule.
    /// </summary>
    public class SelectedAstroLocationEvent
    {
        public SelectedAstroLocationEvent(Location location)
        {
            Location = location;
        }

        public Location Location { get; }
    }

    /// <summary>
    /// Sent when the operating mode of the driver has been changed.
    /// </summary>
    public class SelectedOperatingModeEvent
    {
    }

    /// <summary>
    /// Sent when a fade time of the astro-dim feature has been changed.
    /// </summary>
    public class ChangedAstroDimFadeTimeEvent
    {
        public ChangedAstroDimFadeTimeEvent(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; }
    }

    /// <summary>
    /// Sent with the text of a scanned code.
    /// </summary>
    public class QrCodeScannedMessage
    {
        public QrCodeScannedMessage(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }

    /// <summary>
    /// Sent when the user has changed the app's language.
    /// </summary>
    public class LanguageChangedMessage
    {
        public LanguageChangedMessage(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; }
    }
}
