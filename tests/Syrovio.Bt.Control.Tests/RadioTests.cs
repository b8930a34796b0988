using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FormsHost.Bt;
using MvvmCross;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Errors;
using Syrovio.Bt.Core.ViewModels.Troubleshooting.NoDALIDetected;
using Syrovio.Bt.Core.Utils;
using Xunit;

namespace Syrovio.Bt.Control.Tests
{
    /// <summary>
    /// A controller the phone's radio finds (the setting SYROVIO_BT_CONTROLLERS), from the program's start: the list of
    /// controllers lists it, its row's Connect runs the app's connection and authentication, and its errors reach the
    /// Notifications tab and their troubleshooting wizards. Each test leaves no controller connected and none in reach.
    /// </summary>
    [Collection(ProgramCollection.Name)]
    public class RadioTests
    {
        private readonly RunningProgram _program;

        public RadioTests(RunningProgram program) => _program = program;

        private static IBleControllerManager Manager => Mvx.IoCProvider.Resolve<IBleControllerManager>();

        /// <summary>Puts the controller in reach, then Menu → List of controllers → its row → Connect; returns the screen then.</summary>
        private string ScanAndConnect(string controller, string name)
        {
            Environment.SetEnvironmentVariable(BluetoothRadio.ControllersSetting, controller);
            if (_program.Page.Contains("=== Agreements ==="))
            {
                _program.Type("3");
            }
            _program.Type("1", "2");
            _program.Until("| " + name + " |");
            _program.Type(_program.Item("| " + name + " |"));
            return _program.Type(_program.Item("button: Connect"));
        }

        private void Disconnect()
        {
            Environment.SetEnvironmentVariable(BluetoothRadio.ControllersSetting, null);
            var at = _program.Screen.Length;
            _program.OnMain(async () => { await Manager.DisconnectControllerAsync(Manager.ActiveController); return 0; });
            // the page shown goes offline: wait until it is shown again and the screen is still
            SpinWait.SpinUntil(() => _program.Screen.IndexOf("\n=== ", at, StringComparison.Ordinal) >= 0, TimeSpan.FromSeconds(30));
            _program.Until("=== ");
        }

        [Fact]
        public void ScanListsTheControllerAndConnectingAsksItsPasswordAgainAfterAWrongOne()
        {
            try
            {
                Assert.Contains("+++ User password +++", ScanAndConnect("DaliEcoBt,Office,1234", "Office"));
                // its row shows it not connected, without the connected image
                Assert.Contains("| Office | DALI Eco BT | File: notconnected.png |", _program.Screen);
                Assert.Contains("Wrong password", _program.Type("1 abcd"));
                _program.Type("1 1234");

                Assert.Contains("=== Control ===", _program.Until("=== Control ==="));
                Assert.Equal(ControllerState.Online, Manager.ActiveController.State);
                Assert.Equal("1234", Manager.ActiveController.ControllerInfo.UserPassword);
                // once connected, its row shows the connected image
                _program.Type("1", "2");
                Assert.Contains("| Office | DALI Eco BT | File: connected.png |", _program.Until("| Office | DALI Eco BT | File: connected.png |"));
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>The favourite let go on sleep reconnects on resume; the page open before (Settings) is online again.</summary>
        [Fact]
        public void APageOpenBeforeSleepShowsTheConnectedControllersItemsAfterResume()
        {
            try
            {
                ScanAndConnect("DaliEcoBt,Study,1234", "Study");
                _program.Type("1 1234");
                _program.Until("=== Control ===");
                _program.Type("1");
                Assert.Contains("Controller info", _program.Type(_program.Item("Settings")));
                Assert.DoesNotContain("Controller info", _program.Type("sleep"));

                _program.Type("resume");
                Assert.Contains("Controller info", _program.Until("Controller info"));
                Assert.Contains("=== Settings ===", _program.Page);
            }
            finally
            {
                Disconnect();
            }
        }

        [Fact]
        public void NotificationsListTheErrorsAndNoDaliDevicesWizardDimsAndMutesItOnTheController()
        {
            try
            {
                ScanAndConnect("DaliEcoBt,Cellar,,5", "Cellar");
                _program.Until("=== Control ===");
                var notifications = _program.Type(_program.Item("tab: Notifications"));
                Assert.Contains("Dali short cut", notifications);
                Assert.Contains("Troubleshooting", _program.Type(_program.Item("Error no dali device detected")));

                var tryDimming = _program.ViewModel<NoDaliTroubleshootingViewModel>().Steps.OfType<TryDimmingStepViewModel>().Single();
                _program.OnMain(() => { tryDimming.ToggleCommand.Execute(null); return Task.FromResult(0); });
                Thread.Sleep(2500);
                Assert.Equal(100, _program.OnMain(() => Manager.ActiveController.LightLevel.GetAsync()).Item2);
                _program.Type(_program.Item("Yes i can"));
                Assert.Contains("Errer muted result message", _program.Type(_program.Item("Yes mute")));

                var (read, muted) = _program.OnMain(() => Manager.ActiveController.ErrorMuteFlags.GetAsync(true));
                Assert.True(read && muted.IsBitSet((byte)ErrorIndex.ErrorNoDaliDeviceDetected));
                _program.Type(_program.Item("End wizard"));
                Assert.DoesNotContain("Error no dali device detected", _program.Type(_program.Item("tab: Notifications")));
            }
            finally
            {
                Disconnect();
            }
        }
    }
}
