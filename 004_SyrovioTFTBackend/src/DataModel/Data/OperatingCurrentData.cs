/*
 * Exposes the default operating current of one mapped ECG property as an int. The physical minimum
 * and maximum levels are that property's own lower and upper bounds, read again on each access.
 * IsPMLFixed is a plain flag that is not linked to the mapped value.
 */
using MvvmCross.Plugins.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Data.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Helper;

namespace Syrovio.TFTBackend.DataModel.Data;

public class OperatingCurrentData : FeatureImpl, IOperatingCurrentData
{
    [EcgMapping("OTConfig-2:DefaultOpCurrent", readAndWriteOnlyForNFC: false)]
    private IEcgPropertyValue _operatingCurrent;

    public int OperatingCurrent
    {
        get => _operatingCurrent.IntValue;
        set => _operatingCurrent.IntValue = value;
    }

    /// <summary>
    /// Reflects the mapped property's minimum at the time of the call and is not cached, so a
    /// changed property limit is seen right away.
    /// </summary>
    public int PhysicalMinLevel => GetPhysicalMinLevel();

    public int PhysicalMaxLevel => GetPhysicalMaxLevel();

    public bool IsPMLFixed { get; set; }

    private int GetPhysicalMinLevel()
    {
        return _operatingCurrent.IntMinValue;
    }

    private int GetPhysicalMaxLevel()
    {
        return _operatingCurrent.IntMaxValue;
    }

    public OperatingCurrentData(IMvxMessenger messenger, IConfigurationService configurationService) : base(messenger,
        configurationService)
    {
    }
}
