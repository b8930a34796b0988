/*
 * Control-screen view model that exposes connection, demo-mode and room-preset commands, each
 * gated by a can-execute check on the base class's connection or demo state. The constructor also
 * builds value samplers over the active controller's light-level and light-command setters. The
 * light-level sampler is built only when tunable white is not supported.
 */
using Acr.UserDialogs;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Exceptions;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using System.Reactive.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.Testing
{
    [Permission(AppType.Control)]
    public class MainTestViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Stays null when IsTunableWhiteSupported is true, because the constructor skips it, so
        /// any use must check for null.
        /// </summary>
        private readonly ValueSampler<byte> _lightLevelValueSampler;
        private readonly ValueSampler<LightCommandExtended> _lightStateValueSampler;

        public MainTestViewModel()
        {
            Title = AppResources.Control;

            // The constructor reads IsTunableWhiteSupported and ActiveController, so both must be
            // available when this view model is created.
            if (!IsTunableWhiteSupported)
            {
                _lightLevelValueSampler = new ValueSampler<byte>(ActiveController.LightLevel.SetAsync, 2000);
            }

            _lightStateValueSampler = new ValueSampler<LightCommandExtended>(ActiveController.LightCommand.SetAsync, 2000);
        }


        #region Commands

        public ICommand ConnectCommand
        {
            // The getter creates a new Command on every read, so each binding pass gets a command
            // whose CanExecute reflects the current connection state.
            get { return new Command(Connect, CanConnect); }
        }

        /// <summary>
        /// Connect and Disconnect use opposite tests of IsCurrentControllerOnline, so exactly one
        /// of them is enabled at a time.
        /// </summary>
        private bool CanConnect()
        {
            return !IsCurrentControllerOnline;
        }

        private void Connect()
        {
        }

        public ICommand DisconnectCommand
        {
            get { return new Command(Disconnect, CanDisconnect); }
        }

        private bool CanDisconnect()
        {
            return IsCurrentControllerOnline;
        }

        private void Disconnect()
        {
        }

        public ICommand DemoModeLuxEyeDCommand
        {
            get { return new Command(DemoModeLuxEyeD, CanDemoModeLuxEyeD); }
        }

        private bool CanDemoModeLuxEyeD()
        {
            // Both demo-mode commands share this test, so they are enabled only while the device
            // is not already in demo mode.
            return !IsCurrentDeviceInDemoMode;
        }

        private void DemoModeLuxEyeD()
        {
        }
        public ICommand DemoModeLuxEyeSCommand
        {
            get { return new Command(DemoModeLuxEyeS, CanDemoModeLuxEyeS); }
        }

        private bool CanDemoModeLuxEyeS()
        {
            return !IsCurrentDeviceInDemoMode;
        }

        private void DemoModeLuxEyeS()
        {
        }

        public ICommand ApplySingleOfficeCommand
        {
            get { return new Command(ApplySingleOffice, CanApplySingleOffice); }
        }

        private bool CanApplySingleOffice()
        {
            // All six preset commands share this condition, which tests IsCurrentControllerOffline
            // rather than IsCurrentControllerOnline.
            return !IsCurrentControllerOffline;
        }

        private void ApplySingleOffice()
        {
        }

        public ICommand ApplyOpenPlanOfficeCommand
        {
            get { return new Command(ApplyOpenPlanOffice, CanApplyOpenPlanOffice); }
        }

        private bool CanApplyOpenPlanOffice()
        {
            return !IsCurrentControllerOffline;
        }

        private void ApplyOpenPlanOffice()
        {
        }


        public ICommand ApplyMeetingRoomCommand
        {
            get { return new Command(ApplyMeetingRoom, CanApplyMeetingRoom); }
        }

        private bool CanApplyMeetingRoom()
        {
            return !IsCurrentControllerOffline;
        }

        private void ApplyMeetingRoom()
        {
        }

        public ICommand ApplyToiletCommand
        {
            get { return new Command(ApplyToilet, CanApplyToilet); }
        }

        private bool CanApplyToilet()
        {
            return !IsCurrentControllerOffline;
        }

        private void ApplyToilet()
        {
        }

        public ICommand ApplyCorridorsCommand
        {
            get { return new Command(ApplyCorridors, CanApplyCorridors); }
        }

        private bool CanApplyCorridors()
        {
            return !IsCurrentControllerOffline;
        }

        private void ApplyCorridors()
        {
        }

        public ICommand ApplyStairsCommand
        {
            get { return new Command(ApplyStairs, CanApplyStairs); }
        }

        private bool CanApplyStairs()
        {
            return !IsCurrentControllerOffline;
        }

        private void ApplyStairs()
        {
        }

        #endregion
    }
}
