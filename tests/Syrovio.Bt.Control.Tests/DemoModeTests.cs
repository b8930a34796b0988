using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross;
using Syrovio.Bt.Core;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Bt.Core.ViewModels.ConfigurationPage;
using Syrovio.Bt.Core.ViewModels.HomeTabs;
using Xunit;

namespace Syrovio.Bt.Control.Tests
{
    /// <summary>
    /// The controller screens of the Control app over its demo mode, from the program's start: the list of
    /// controllers' "Demo mode" → the controller type picker → the simulated controller, then each screen's job through
    /// the view model the screen shows, read back from the controller.
    /// </summary>
    [Collection(ProgramCollection.Name)]
    public class DemoModeTests
    {
        /// <summary>The types in the order the picker offers them.</summary>
        private static readonly ControllerTypes[] PickerTypes =
        {
            ControllerTypes.LuxEyeDali, ControllerTypes.LuxEyeSwitch, ControllerTypes.DaliEcoBt, ControllerTypes.DaliAcuBt, ControllerTypes.DaliEcoRtcBt
        };

        private readonly RunningProgram _program;

        public DemoModeTests(RunningProgram program) => _program = program;

        private static IBleController ActiveController => Mvx.IoCProvider.Resolve<IBleControllerManager>().ActiveController;

        /// <summary>Menu → List of controllers → Demo mode → the type's row of the picker; returns the page shown then.</summary>
        private string Connect(ControllerTypes type)
        {
            if (_program.Page.Contains("=== Agreements ==="))
            {
                _program.Type("3");
            }
            var picker = _program.Type("1", "2", "2");
            Assert.Contains("=== Select controller type ===", picker);
            _program.Type((Array.IndexOf(PickerTypes, type) + 1).ToString());
            return _program.Page;
        }

        [Fact]
        public void DemoModeConnectsEachTypeThePickerOffersAndTheControlTabShowsIt()
        {
            foreach (var type in PickerTypes)
            {
                var page = Connect(type);

                Assert.True(page.StartsWith("\n=== Control ===") && !page.Contains("Connect to a controller"), _program.Screen);
                Assert.Equal(type, ActiveController.Type);
                Assert.Equal(ControllerState.Demo, ActiveController.State);
            }
        }

        [Fact]
        public void ControlTabTurnsTheLightOffAndOnAndSetsItsLevel()
        {
            foreach (var type in PickerTypes)
            {
                Connect(type);
                var controlTab = _program.ViewModel<ControlTabViewModel>();
                var level = ReadLightLevel();

                _program.OnMain(() => { controlTab.ToggleLightCommand.Execute(null); return Task.FromResult(0); });
                Thread.Sleep(500);
                Assert.Equal(0, ReadLightLevel());
                _program.OnMain(() => { controlTab.ToggleLightCommand.Execute(null); return Task.FromResult(0); });
                Thread.Sleep(500);
                Assert.Equal(level, ReadLightLevel());

                _program.OnMain(() => { controlTab.LightIntensity = 40; return Task.FromResult(0); });
                Thread.Sleep(500);
                Assert.Equal(40, ReadLightLevel());
            }
        }

        [Fact]
        public void ScenesTabListsASceneSavedOnTheControlTab()
        {
            Connect(ControllerTypes.DaliEcoBt);

            // Scenes tab → Create scene → the Control tab's Save → the scene's name
            Assert.Contains("button: Create scene", _program.Type("2"));
            Assert.Contains("Save scene title", _program.Type("4", "4"));
            _program.Type("1 Evening");

            Assert.Contains("item: Evening", _program.Type("2"));
            var scenes = _program.ViewModel<ScenesTabViewModel>();
            Assert.Contains(scenes.SceneGroupcastList, scene => scene.Name == "Evening");
        }

        [Fact]
        public void ConfigurationScreenReadsTheParametersAndWritesAChangedOne()
        {
            Connect(ControllerTypes.LuxEyeDali);
            _program.Type("1");
            _program.Type(_program.Item("Local parameters"));
            Assert.Contains("Advanced settings title", _program.Until("=== Current configuration ==="));
            // sections open with their parameters: the timers (weekdays by their initials), the push buttons' names
            Assert.Contains("button: M", _program.Type(_program.Item("Timer mnu title")));
            Assert.Contains("Push button coupler description", _program.Type(_program.Item("Push button mnu title")));
            _program.Type(_program.Item("Advanced settings title"));
            var configuration = _program.ViewModel<ActiveControllerConfigurationViewModel>();
            var stateAfterPowerFailure = ActiveController.Configuration.ConfigParameters.StateAfterPowerFailure;
            Assert.Equal(stateAfterPowerFailure.Value, configuration.StateAfterPowerFailure.Value);

            _program.Type(_program.Item("picker \"\": Last state") + " Off");

            Assert.True(_program.OnMain(() => stateAfterPowerFailure.GetAsync(true)).success);
            Assert.Equal(StatesAfterFailure.Off, stateAfterPowerFailure.Value);
        }

        [Fact]
        public void DiagnosticScreenShowsTheControllersStates()
        {
            Connect(ControllerTypes.DaliEcoRtcBt);
            _program.Type("1");
            _program.Type(_program.Item("Diagnostic main menu"));
            var page = _program.Until("HasLightSensor");

            Assert.Contains("=== Diagnostic ===", page);
            Assert.Contains("HasLightSensor", page);
        }

        [Fact]
        public void SettingsOpenTheControllersInfoAndPasswordScreens()
        {
            Connect(ControllerTypes.DaliAcuBt);

            _program.Type("1");
            Assert.Contains("=== Settings ===", _program.Type(_program.Item("Settings")));
            var info = _program.Type("4");
            Assert.Contains("=== Controller info ===", info);
            Assert.Contains("DALI Acu BT", info);
            Assert.Contains("1.0.0", info);
            _program.Type("back");
            Assert.Contains("Device user password", _program.Type("3"));
        }

        /// <summary>
        /// `sleep` sends the app to the background as the phone's pause does (the app is marked suspended and goes
        /// offline: the active controller is let go for the suspend) and takes no touches; `resume` brings it back.
        /// </summary>
        [Fact]
        public void SleepSendsTheAppOfflineUntilResume()
        {
            Connect(ControllerTypes.DaliEcoBt);
            var manager = Mvx.IoCProvider.Resolve<IBleControllerManager>();

            Assert.Contains("the app is in the background", _program.Type("sleep", "1"));
            Assert.Equal(AppState.Suspended, Core.Syrovio.AppState);
            Assert.True(manager.IsDisconnectedForSuspend);

            _program.Type("resume");
            Assert.Equal(AppState.Resumed, Core.Syrovio.AppState);
            Assert.Contains("=== Menu ===", _program.Type("1"));
            _program.Type("back");
        }

        private int ReadLightLevel()
        {
            // A controller with tunable white is driven through its levels (light and colour) characteristic.
            if (ActiveController.Levels != null)
            {
                var (read, levels) = _program.OnMain(() => ActiveController.Levels.GetAsync());
                Assert.True(read);
                return levels.LightLevel;
            }
            var (success, value) = _program.OnMain(() => ActiveController.LightLevel.GetAsync());
            Assert.True(success);
            return value;
        }
    }
}
