/*
 * Edits the controller's switch-on level through the shared light-level page: Start loads the
 * stored byte parameter into LightLevel, and SaveImplAsync writes LightLevel back, cast to byte.
 */
#region

using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Syrovio.Xamarin.Core.Resources;
using System.Threading.Tasks;

#endregion

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class SwitchOnLevelViewModel : LightLevelViewModel
    {
        #region Constructors and Destructors

        public SwitchOnLevelViewModel()
        {
            Title = AppResources.SwitchOnLevel;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Resolved through ActiveController on each access, so it follows whichever controller is
        /// active.
        /// </summary>
        private PcsParameter<byte> SwitchOnLevel => ActiveController.Configuration.ConfigParameters.SwitchOnLevel;

        #endregion

        #region Methods

        public override void Start()
        {
            base.Start();
            LightLevel = SwitchOnLevel.Value;
        }

        protected override Task<bool> SaveImplAsync()
        {
            return SwitchOnLevel.SetAsync((byte)LightLevel);
        }

        #endregion
    }
}
