/*
 * Holds the commissioning being worked on; it can be filled from a connected controller and turned
 * into a plain Commissioning for storage.
 */
namespace Syrovio.Xamarin.Core.Models.App
{
    using System;

    using Common.Services;

    using ControllerCommunication.Controller;
    using ControllerCommunication.Controller.Configuration;

    using Contracts;

    using Logger = Syrovio.Xamarin.Core.Common.Services.Logger;

    public class CurrentCommissioning : Commissioning
    {
        /// <summary>
        /// The result shares, not copies, ControllerInfo and Configuration, so later edits to
        /// either record appear in the other; Id, LastModified, errors, mute flags and presentation
        /// mode are copied by value.
        /// </summary>
        public Commissioning ToCommissioning()
        {
            return new Commissioning(this.ControllerInfo, this.Configuration)
                       {
                           Id = this.Id,
                           LastModified = this.LastModified,
                           ControllerErrors = this.ControllerErrors,
                           ErrorMuteFlags = this.ErrorMuteFlags,
                           PresentationMode = this.PresentationMode
                       };
        }

        /// <summary>
        /// Adopts the controller's own ControllerInfo and Configuration objects, then snapshots
        /// errors, mute flags and presentation mode, which do not follow later controller changes
        /// unless this is called again. Id and LastModified are left untouched.
        /// </summary>
        public void InitializeFromController(IBleController controller)
        {
            if (controller == null)
            {
                throw new ArgumentNullException(nameof(controller));
            }

            this.ControllerInfo = controller.ControllerInfo;
            this.Configuration = controller.Configuration;

            this.ControllerErrors = controller.LiveData.ControllerErrors;
            this.ErrorMuteFlags = controller.ErrorMuteFlags.Value;
            this.PresentationMode = controller.PresentationMode.Value;
        }
    }
}
