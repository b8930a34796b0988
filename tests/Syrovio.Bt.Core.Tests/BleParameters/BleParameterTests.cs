/*
 * Each test opens a fresh factory-new demo controller through DemoControllerConnection.Open and
 * drives one parameter page or manager over its handler. Writes go through one page object and are
 * checked through a second object on the same handler, so the values compared come back from the
 * controller and not from the writer's own fields. The synch test needs no controller: it compares
 * the encoded bytes of two objects built with a null argument.
 */
using System;
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Rtc;
using Syrovio.Bt.Core.Models.Enums;
using Xunit;

namespace Syrovio.Bt.Core.Tests.BleParameters
{
    /// <summary>
    /// Parameters encoded into the configuration-service properties and decoded from the answers, through the
    /// parameter handler and a demo controller.
    /// </summary>
    public class BleParameterTests
    {
        [Fact]
        public async Task ExtendedPageIsReadFromTheControllerAndWrittenBack()
        {
            var (_, handler) = DemoControllerConnection.Open();
            // Until GetAsync succeeds, this object's fields hold no controller values; the asserts
            // below check them against the demo controller's factory settings.
            var written = new ConfigurationExtendedParametersPage(handler);
            Assert.True((await written.GetAsync(true)).success);
            // the demo controller's factory settings
            Assert.Equal(900, written.SwitchOffDelayTime);
            Assert.True(written.MotionDetection);
            Assert.Equal(80, written.RegulationValue);
            Assert.True(written.DayLightRegulation);

            written.SwitchOffDelayTime = 600;
            written.MotionDetection = false;
            // 321 is above 255, so reading it back unchanged needs the regulation value to take
            // more than one byte in the page.
            written.RegulationValue = 321;
            written.DayLightRegulation = false;
            Assert.True(await written.SetAsync());

            // A new page object on the same handler cannot reuse the values set on the writing
            // one, so a match proves the round trip.
            var read = new ConfigurationExtendedParametersPage(handler);
            var (success, _) = await read.GetAsync(true);

            Assert.True(success);
            Assert.Equal(600, read.SwitchOffDelayTime);
            Assert.False(read.MotionDetection);
            Assert.Equal(321, read.RegulationValue);
            Assert.False(read.DayLightRegulation);
        }

        [Fact]
        public async Task GroupValueIsWrittenForItsGroupOnly()
        {
            var (_, handler) = DemoControllerConnection.Open();
            var groups = new DayLightRegulationGroups(handler, null);
            Assert.True((await groups.GetAsync(true)).success);
            Assert.All(new[] { GroupIdType.GroupId1, GroupIdType.GroupId2, GroupIdType.GroupId3, GroupIdType.GroupId4 },
                group => Assert.True(groups.GetValue(group)));

            // Only group 2 is changed; the reads that follow check that the write leaves groups 1,
            // 3 and 4 as they were.
            groups.SetValue(false, GroupIdType.GroupId2);
            Assert.True(await groups.SetAsync());

            var read = new DayLightRegulationGroups(handler, null);
            Assert.True((await read.GetAsync(true)).success);
            Assert.True(read.GetValue(GroupIdType.GroupId1));
            Assert.False(read.GetValue(GroupIdType.GroupId2));
            Assert.True(read.GetValue(GroupIdType.GroupId3));
            Assert.True(read.GetValue(GroupIdType.GroupId4));
        }

        [Fact]
        public async Task ClockSettingsWrittenAreKeptAndTheOthersStay()
        {
            var (_, handler) = DemoControllerConnection.Open();
            var clock = new DateTimeUtc(handler);
            await clock.GetAsync(true);

            clock.ConfBitSynchTimeAllowedByUserApp = false;
            clock.UtcDateTime = new DateTime(2030, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            Assert.True(await clock.SetAsync());

            var read = new DateTimeUtc(handler);
            Assert.True((await read.GetAsync(true)).success);
            // the controller's clock runs on: it answers its own time, decoded within the tolerance of the phone's
            Assert.True(read.IsUtcControllerSynchronized);
            Assert.False(read.ConfBitSynchTimeAllowedByUserApp);
            Assert.True(read.ConfBitSynchTimeAllowedByAdminApp);
            // The expected offset comes from the phone's own time-zone computation, not from a
            // fixed number.
            Assert.Equal(RtcTime.TimeZoneOffsetTimeInDh(), read.TimeZoneOffsetTime);
        }

        /// <summary>The PIR and push-button synch of a controller each keep their own two bits, as the network list reads them.</summary>
        [Fact]
        public void ControllerSynchKeepsPirAndPushButtonApart()
        {
            // With no handler, no controller is involved: only the bytes of Data are set by the
            // two synch properties.
            var synch = new ControllerSynch(null) { PbSynchType = SynchType.OnlyListen, PirSynchType = SynchType.FullySynched };
            var list = new ControllersList(null);
            // Only byte 1 is copied, and the list reads both types at index 1, so both synch types
            // must fit in that one byte.
            list.Data[1] = synch.Data[1];

            Assert.Equal(SynchType.OnlyListen, synch.PbSynchType);
            Assert.Equal(SynchType.FullySynched, synch.PirSynchType);
            Assert.Equal(SynchType.OnlyListen, list.GetPbSynchType(1));
            Assert.Equal(SynchType.FullySynched, list.GetPirSynchType(1));
        }

        [Fact]
        public async Task CurveNotOnTheControllerIsNotReportedLoaded()
        {
            var (_, handler) = DemoControllerConnection.Open();
            var curves = new HclCurvesTimersManager(handler);

            // A factory-new demo controller has no curve 1: loading it reports false and adds
            // nothing to the list.
            Assert.False(await curves.LoadCurveFromControllerAsync(1));
            Assert.Empty(curves.HclCurves);
        }

        [Fact]
        public void ClonedConfigurationKeepsItsOwnScenes()
        {
            var (device, _) = DemoControllerConnection.Open();
            var original = new ConfigParameters(new ParameterFactory(device), ControllerTypes.DaliEcoBt);
            original.Scenes.ControllerSceneList.Add(new SceneModel { Id = 1, Name = "Meeting" });

            // Clearing the clone's scene list must leave the original's one scene, so the clone
            // cannot share that list.
            var clone = original.Clone();
            clone.Scenes.ControllerSceneList.Clear();

            Assert.Equal("Meeting", Assert.Single(original.Scenes.ControllerSceneList).Name);
        }
    }
}
