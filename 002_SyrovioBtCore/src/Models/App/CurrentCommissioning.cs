/*
 * Extends a controller setup so it can be filled from a live controller and turned back into a
 * plain Commissioning for storage.
 */
using Syrovio.Bt.Core.Contracts;
using System;

namespace Syrovio.Bt.Core.Models.App
{
    public class CurrentCommissioning : Commissioning
    {
        /// <summary>
        /// The returned object shares this instance's ControllerInfo and Configuration references,
        /// so changes made through either one show up in both. The other four values are copied.
        /// </summary>
        public Commissioning ToCommissioning()
        {
            var commissioning = new Commissioning(ControllerInfo, Configuration)
            {
                Id = Id,
                LastModified = LastModified,
                ControllerErrors = ControllerErrors,
                ErrorMuteFlags = ErrorMuteFlags,
                PresentationMode = PresentationMode
            };

            return commissioning;
        }

        /// <summary>
        /// Takes over the controller's own ControllerInfo and Configuration objects, so later
        /// writes through the flattened properties change the live controller's model. Id and
        /// LastModified are not touched.
        /// </summary>
        public void InitializeFromController(IBleController controller)
        {
            if (controller == null)
            {
                throw new ArgumentNullException(nameof(controller));
            }
            ControllerInfo = controller.ControllerInfo;
            Configuration = controller.Configuration;

            ControllerErrors = controller.LiveData.ControllerErrors;
            ErrorMuteFlags = controller.ErrorMuteFlags.Value;
            PresentationMode = controller.PresentationMode.Value;
        }
    }
}
