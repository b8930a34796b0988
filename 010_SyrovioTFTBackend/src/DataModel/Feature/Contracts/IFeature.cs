/*
 * Defines the base contract that every feature interface here extends, plus IFeatureInfo for
 * per-feature state.
 */
using System.Collections.Generic;

namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public interface IFeature
    {
        string Name { get; }
        bool Enabled { get; }
        /// <summary>
        /// Being a HashSet, each permission index appears at most once;
        /// IKeyService.GetProtectionLock maps one such index to a ProtectionLock.
        /// </summary>
        HashSet<int> PermissionIndexes { get; }
        IFeatureInfo Info { get; set; }
    }

    public interface IFeatureInfo
    {
        bool IsEnabled { get; set; }
        bool IsAvailable { get; set; }
        ProtectionLock Lock { get; set; }
        FeatureStatus Status { get; set; }
        FeatureType FeatureType { get; set; }
        Syrovio.TFTBackend.ConfigurationService.DataModel.EcgProperty.PwdClassType PwdClass { get; set; }
    }
}
