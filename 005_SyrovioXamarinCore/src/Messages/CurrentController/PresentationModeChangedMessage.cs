/*
 * Carries a single flag telling whether presentation mode is now active.
 */
namespace Syrovio.Xamarin.Core.Messages.CurrentController
{
    public class PresentationModeChangedMessage
    {
        public bool IsPresentationModeActive { get; }

        public PresentationModeChangedMessage(bool isPresentationModeActive)
        {
            this.IsPresentationModeActive = isPresentationModeActive;
        }
    }
}
