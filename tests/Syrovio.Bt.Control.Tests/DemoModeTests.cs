using System;
using MvvmCross;
using Syrovio.Bt.Core;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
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
            // the list may hold controllers (the radio tests') above its Demo mode
            _program.Type("1", "2");
            _program.Until("button: Demo mode");
            _program.Type(_program.Item("button: Demo mode"));
            Assert.Contains("=== Select controller type ===", _program.Until("=== Select controller type ==="));
            _program.Type((Array.IndexOf(PickerTypes, type) + 1).ToString());
            return _program.Page;
        }

        [Fact]
        public void DemoModeConnectsEachTypeThePickerOffersAndItsControlTabTurnsTheLightOffAndOnAndSetsItsLevel()
        {
            foreach (var type in PickerTypes)
            {
                var page = Connect(type);

                Assert.True(page.StartsWith("\n=== Control ===") && !page.Contains("Connect to a controller"), _program.Screen);
                Assert.Equal(type, ActiveController.Type);
                Assert.Equal(ControllerState.Demo, ActiveController.State);
                // the level read from the controller when the tab appears: the simulated light is on at full level
                Slider();
                Assert.Contains("slider: 100 % (0 to 100)", _program.Page);
                var level = ReadLightLevel();

                // the round slider's centre button, then its value typed as it shows it
                _program.Type(_program.Item("onofficon.png"));
                Assert.Equal(0, ReadLightLevel());
                _program.Type(_program.Item("onofficon.png"));
                Assert.Equal(level, ReadLightLevel());

                Assert.Contains("slider: 40 %", _program.Type(Slider() + " 40 %"));
                Assert.Equal(40, ReadLightLevel());
            }
        }

        [Fact]
        public void ControlTabAppliesTheColourTemperatureTypedIntoItsSlider()
        {
            Connect(ControllerTypes.DaliAcuBt);
            var level = ReadLevels().LightLevel;

            Assert.Contains("slider: 4000 K", _program.Type(Slider(colour: true) + " 4000 K"));

            Assert.Equal(4000, ReadLevels().TwLevel);
            Assert.Equal(level, ReadLevels().LightLevel);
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
            // saved again under its name at another level: the app asks to update the scene it has, which then applies that level
            _program.Type(_program.Item("tab: Control"));
            _program.Type(Slider() + " 50");
            Assert.Contains("Want to update existing scene", _program.Type(_program.Item("toolbar: Save"), "1 Evening"));
            _program.Type("1", _program.Item("tab: Scenes"));
            var scenes = _program.ViewModel<ScenesTabViewModel>();
            Assert.Single(scenes.SceneGroupcastList, scene => scene.Name == "Evening");
            _program.Type(_program.Item("tap: Evening"));
            Assert.Equal(50, ReadLightLevel());
            // renamed to the name it has: no warning that the name is taken
            Assert.DoesNotContain("Scene with the same name exists", _program.Type(_program.Item("tap: File: more.png"), "2", "1 Evening"));
        }

        [Fact]
        public void ScenesTabAppliesASceneWithItsColourTemperature()
        {
            Connect(ControllerTypes.DaliEcoRtcBt);
            _program.Type(Slider(colour: true) + " 5000 K");
            _program.Type(_program.Item("toolbar: Save"), "1 Cool");
            _program.Type(Slider(colour: true) + " 3000 K");

            _program.Type(_program.Item("tab: Scenes"));
            _program.Type(_program.Item("tap: Cool"));

            Assert.Equal(5000, ReadLevels().TwLevel);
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

            // the motion detection's advanced settings are the configuration app's: the tap leaves the user here
            _program.Type(_program.Item("Motion detection title"));
            Assert.DoesNotContain("===", _program.Type(_program.Item("button: Configure")));
            Assert.StartsWith("\n=== Current configuration ===", _program.Page);
        }

        [Fact]
        public void DiagnosticScreenShowsTheControllersStates()
        {
            Connect(ControllerTypes.DaliEcoRtcBt);
            _program.Type("1");
            _program.Type(_program.Item("Diagnostic main menu"));
            var page = _program.Until("HasLightSensor");

            Assert.Contains("=== Diagnostic ===", page);
            // read from the controller's live data (no controller read shows No)
            Assert.Contains("HasLightSensor\nYes", page);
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
            var passwords = _program.Type("3");
            Assert.Contains("Device user password", passwords);
            // the simulated controller has no user password (shown hidden as ****): there is none to reset
            Assert.DoesNotContain("Reset password", passwords);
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

        /// <summary>Shows the Control tab's round slider of the level (or of the colour temperature); returns its item.</summary>
        private string Slider(bool colour = false)
        {
            // the image beside the slider shows the other one's
            var other = colour ? "temperaturelevelslider.png" : "sliderBk.png";
            if (_program.Page.Contains(other))
            {
                _program.Type(_program.Item(other));
            }
            return _program.Item("slider: ");
        }

        private LevelsData ReadLevels()
        {
            var (read, levels) = _program.OnMain(() => ActiveController.Levels.GetAsync());
            Assert.True(read);
            return levels;
        }

        private int ReadLightLevel()
        {
            // A controller with tunable white is driven through its levels (light and colour) characteristic.
            if (ActiveController.Levels != null)
            {
                return ReadLevels().LightLevel;
            }
            var (success, value) = _program.OnMain(() => ActiveController.LightLevel.GetAsync());
            Assert.True(success);
            return value;
        }
    }
}
