/*
 * Test control screen view model whose commands enable or disable from the base class's controller
 * state flags. Connect is enabled only while the current controller is not online, and Disconnect
 * only while it is. Both demo-mode commands require the device not to be in demo mode. All six
 * Apply commands require the controller not to be offline. The constructor creates value samplers
 * bound to the active controller's SetAsync methods.
 */
using System.Windows.Input;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Syrovio.Xamarin.Core.Models;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels.Testing
{    
    [Permission(AppType.Control)]
    public class MainTestViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Created only when the active controller lacks tunable white support, so it stays null
        /// otherwise.
        /// </summary>
        private readonly ValueSampler<byte> _lightLevelValueSampler;
        private readonly ValueSampler<LightState> _lightStateValueSampler;
        
        /// <summary>
        /// ActiveController must be available at construction, because both the capability check
        /// and the SetAsync method groups are read from it here.
        /// </summary>
        public MainTestViewModel()
        {
            Title = AppResources.Control;
            if (!ActiveController.SupportsTunnableWhite)
            {
                _lightLevelValueSampler = new ValueSampler<byte>(ActiveController.LightLevel.SetAsync, 500);
            }
            _lightStateValueSampler = new ValueSampler<LightState>(ActiveController.LightState.SetAsync, 500);
        }

        /// <summary>
        /// Each read of this property builds a new Command, and that instance's CanExecute
        /// evaluates CanConnect.
        /// </summary>
        public ICommand ConnectCommand => new Command(Connect, CanConnect);

        private bool CanConnect()
        {
            return !IsCurrentControllerOnline;
        }

        private void Connect()
        {

        }

        public ICommand DisconnectCommand => new Command(Disconnect, CanDisconnect);

        private bool CanDisconnect()
        {
            return IsCurrentControllerOnline;
        }

        private void Disconnect()
        {

        }

        /// <summary>
        /// Both demo commands share the same guard, so they are enabled or disabled together.
        /// </summary>
        public ICommand DemoModeLuxEyeDCommand => new Command(DemoModeLuxEyeD, CanDemoModeLuxEyeD);

        private bool CanDemoModeLuxEyeD()
        {
            return !IsCurrentDeviceInDemoMode;
        }

        private void DemoModeLuxEyeD()
        {

        }

        public ICommand DemoModeLuxEyeSCommand => new Command(DemoModeLuxEyeS, CanDemoModeLuxEyeS);

        private bool CanDemoModeLuxEyeS()
        {
            return !IsCurrentDeviceInDemoMode;
        }

        private void DemoModeLuxEyeS()
        {

        }

        /// <summary>
        /// The Apply commands test IsCurrentControllerOffline rather than
        /// IsCurrentControllerOnline, so their enabled state depends only on the base class's
        /// offline flag.
        /// </summary>
        public ICommand ApplySingleOfficeCommand => new Command(ApplySingleOffice, CanApplySingleOffice);

        private bool CanApplySingleOffice()
        {
            return !IsCurrentControllerOffline;
        }

        private void ApplySingleOffice()
        {
        }

        public ICommand ApplyOpenPlanOfficeCommand => new Command(ApplyOpenPlanOffice, CanApplyOpenPlanOffice);

        private bool CanApplyOpenPlanOffice()
        {
            return !IsCurrentControllerOffline;
        }

        private void ApplyOpenPlanOffice()
        {
        }

        public ICommand ApplyMeetingRoomCommand => new Command(ApplyMeetingRoom, CanApplyMeetingRoom);

        private bool CanApplyMeetingRoom()
        {
            return !IsCurrentControllerOffline;
        }

        private void ApplyMeetingRoom()
        {
        }

        public ICommand ApplyToiletCommand => new Command(ApplyToilet, CanApplyToilet);

        private bool CanApplyToilet()
        {
            return !IsCurrentControllerOffline;
        }

        private void ApplyToilet()
        {
        }

        public ICommand ApplyCorridorsCommand => new Command(ApplyCorridors, CanApplyCorridors);

        private bool CanApplyCorridors()
        {
            return !IsCurrentControllerOffline;
        }

        private void ApplyCorridors()
        {
        }

        public ICommand ApplyStairsCommand => new Command(ApplyStairs, CanApplyStairs);

        private bool CanApplyStairs()
        {
            return !IsCurrentControllerOffline;
        }

        private void ApplyStairs()
        {
        }
    }
}
