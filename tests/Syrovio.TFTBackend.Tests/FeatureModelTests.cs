/*
 * Checks that feature objects resolved from the Mvx container read their values from the
 * configuration selected for a device, and that changes made through them are written back into
 * that configuration's properties.
 */
using System.Linq;
using MvvmCross;
using Syrovio.TFTBackend.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Xunit;

namespace Syrovio.TFTBackend.Tests
{
    public class FeatureModelTests
    {
        [Fact]
        public void FeaturesFollowTheSelectedConfigurationAndChangeItsValues()
        {
            using var backend = new Backend();
            var manager = new FeatureManager();
            // The description is for firmware 2 and hardware 1, which matches the selector below.
            // Its defaults, 1 for the step-dim enable flag and 40 for its level, are what the
            // features report before anything is changed.
            backend.Store("driver.xml", DeviceDescriptions.Xml(2, 1,
                DeviceDescriptions.Value("SD-1:Control-SDEnable", 0, 0, 1, dflt: 1),
                DeviceDescriptions.Value("SD-1:SDLevel", 0, 1, 1, min: 10, max: 100, dflt: 40),
                DeviceDescriptions.Value("OTConfig-2:DefaultOpCurrent", 0, 2, 2, min: 100, max: 1050, dflt: 700)));

            backend.Configuration.SelectConfiguration(backend.Persistence.GetDeviceConfiguration(
                backend.Persistence.SelectDevice(new BaseTypes.EcgSelector(DeviceDescriptions.Gtin, 2, 1)).Result));

            Assert.Equal(20, manager.GetFeatureList().Count);
            var stepDim = Mvx.IoCProvider.Resolve<IStepDimFeature>();
            Assert.True(stepDim.Enabled);
            Assert.Equal(40, stepDim.SdLevel);
            Assert.True(manager.GetFeatureInfoByType(FeatureType.StepDIM).IsAvailable);
            Assert.False(Mvx.IoCProvider.Resolve<ITouchDimFeature>().Enabled);

            // The setters change the selected configuration itself, so the property dictionary
            // read next shows 60 and 350.
            stepDim.SdLevel = 60;
            var operatingCurrent = Mvx.IoCProvider.Resolve<IOperatingCurrentFeature>();
            operatingCurrent.OperatingCurrent = 350;

            var properties = backend.Configuration.GetConfigurationPropertyDictionary();
            Assert.Equal(60ul, properties["SD-1:SDLevel"].IntValue);
            Assert.Equal(350ul, properties["OTConfig-2:DefaultOpCurrent"].IntValue);
        }
    }
}
