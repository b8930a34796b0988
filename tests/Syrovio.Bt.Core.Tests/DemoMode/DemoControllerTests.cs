/*
 * Each test opens a fresh factory-new demo controller and drives it through one of three routes:
 * the parameter factory, a parameter page or manager, or raw GATT characteristics. Values are
 * either written and read back through a second object, or compared with the controller's own
 * defaults. The light test writes the command and levels characteristics directly, then checks
 * that the older light service shows the same state.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Bt.Core.Tests.BleParameters;
using Xunit;

namespace Syrovio.Bt.Core.Tests.DemoMode
{
    /// <summary>
    /// The packet rules of the demo controller that the controller screens rest on: property paging of the short,
    /// medium and long characteristics, the status byte of an answer, the timers, and the light commands.
    /// </summary>
    public class DemoControllerTests
    {
        [Fact]
        public async Task LongValueIsWrittenAndReadInPackages()
        {
            var (device, _) = DemoControllerConnection.Open();
            // Description is a string property, so it is written and read in packages, unlike the
            // fixed-size pages.
            var description = new ParameterFactory(device).CreateParameter<string>(ControllerInfoPropertyIds.Description);
            // longer than two 12-byte packages
            const string text = "Second floor, meeting room by the stairs";

            Assert.True(await description.SetAsync(text));

            // A new parameter has no cached value, so Value is filled only from the packages the
            // controller answers.
            var read = new ParameterFactory(device).CreateParameter<string>(ControllerInfoPropertyIds.Description);
            Assert.True((await read.GetAsync(true)).success);
            Assert.Equal(text, read.Value);
        }

        [Fact]
        public async Task TwoBytePageAnswersStandByTimeAndColourTemperatureRange()
        {
            var (device, handler) = DemoControllerConnection.Open();
            var page = new Configuration2ByteParametersPage(handler);

            Assert.True((await page.GetAsync(true)).success);
            // The expected values are the demo controller's default configuration rather than
            // fixed numbers, so the test follows whatever defaults it holds.
            Assert.Equal(device.ControllerData.DefaultConfiguration.StandByTime, page.StandByTime);
            Assert.Equal(device.ControllerData.DefaultConfiguration.MaxTwLevel, page.MaxTwLevel);
            Assert.Equal(device.ControllerData.DefaultConfiguration.MinTwLevel, page.MinTwLevel);
        }

        [Fact]
        public async Task ReadOfAnUnsimulatedTopicFailsOnItsStatusByte()
        {
            var (device, _) = DemoControllerConnection.Open();
            var networkId = new ParameterFactory(device).CreateParameter<byte>(NetworkPropertyIds.NetworkId);

            // The network ID is read from a controller that does not simulate it, so the read must
            // report failure rather than a value.
            Assert.False((await networkId.GetAsync(true)).success);
        }

        [Fact]
        public async Task TimersOfANewControllerLoadAsDefaultsWrittenToIt()
        {
            var (_, handler) = DemoControllerConnection.Open();

            // On a new controller this first load writes the default timers; the second manager
            // then reads what was written.
            Assert.True(await new TimersManager(handler).LoadInitTimersFromControllerAsync());

            var read = new TimersManager(handler);
            Assert.True(await read.LoadInitTimersFromControllerAsync());
            // Four timers with ids 0 to 3 come back.
            Assert.Equal(new[] { 0, 1, 2, 3 }, read.TimersList.Select(t => (int)t.Id));
        }

        [Fact]
        public async Task ToggleSwitchesTheLightOffAndBackOnAtItsLevelInBothLightServices()
        {
            var (device, _) = DemoControllerConnection.Open();
            // The newer Light service and the older LightLevel service are both opened, so their
            // characteristics can be compared.
            var lightService = await device.GetServiceAsync(UuidRegistry.Gatt.Service.Light);
            var oldLightService = await device.GetServiceAsync(UuidRegistry.Gatt.Service.LightLevel);
            var command = await lightService.GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.LightCommand);
            var levels = await lightService.GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.LightLevelColourTemp);
            var level = await oldLightService.GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.LightLevel);

            // level 100 and 4000 K, through the levels characteristic (change-TW flag set)
            Assert.True(await levels.WriteAsync(new byte[] { 100, 1, 0xA0, 0x0F }));
            // A write through the newer service already shows in the older service's level
            // characteristic.
            Assert.Equal(100, level.Value[0]);

            // The first toggle switches the light off: the level reads 0 in both services and in
            // the controller's data.
            Assert.True(await command.WriteAsync(new byte[] { 2, 1, 0, 0 }));
            Assert.Equal(0, levels.Value[0]);
            Assert.Equal(0, level.Value[0]);
            Assert.Equal(0, device.ControllerData.LightLevel);

            // the older service shares the light command
            var oldCommand = await oldLightService.GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.LightCommand);
            // A one-byte command on the older service toggles back on and restores level 100 and
            // 4000 K in the newer service.
            Assert.True(await oldCommand.WriteAsync(new byte[] { 2 }));
            Assert.Equal(100, levels.Value[0]);
            Assert.Equal(4000, BitConverter.ToUInt16(levels.Value, 2));
            Assert.Equal(100, level.Value[0]);
        }
    }
}
