/*
 * Declares the settings of a constant lumen feature in two forms. Four TimeOuput and four
 * AdjustmentLevelOutput properties cover the current, Min, Max and Off cases. Eight numbered Time
 * longs, eight numbered AdjustmentLevel longs, Enable and DutyCycleHB1_8 hold the flat values.
 * IsNFC3 is the only read-only member.
 */
namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public interface IConstantLumenFeature : IFeature
    {
        TimeOuput Times { get; set; }
        TimeOuput TimesMin { get; set; }
        TimeOuput TimesMax { get; set; }
        TimeOuput TimesOff { get; set; }

        AdjustmentLevelOutput AdjustmentLevels { get; set; }
        AdjustmentLevelOutput AdjustmentLevelsMin { get; set; }
        AdjustmentLevelOutput AdjustmentLevelsMax { get; set; }
        AdjustmentLevelOutput AdjustmentLevelsOff { get; set; }

        /// <summary>
        /// Enable is a settable long, separate from the read-only bool Enabled inherited from
        /// IFeature.
        /// </summary>
        long Enable { get; set; }
        long Time1 { get; set; }
        long Time2 { get; set; }
        long Time3 { get; set; }
        long Time4 { get; set; }
        long Time5 { get; set; }
        long Time6 { get; set; }
        long Time7 { get; set; }
        long Time8 { get; set; }

        long AdjustmentLevel1 { get; set; }
        long AdjustmentLevel2 { get; set; }
        long AdjustmentLevel3 { get; set; }
        long AdjustmentLevel4 { get; set; }
        long AdjustmentLevel5 { get; set; }
        long AdjustmentLevel6 { get; set; }
        long AdjustmentLevel7 { get; set; }
        long AdjustmentLevel8 { get; set; }

        long DutyCycleHB1_8 { get; set; }
        bool IsNFC3 { get; }
    }
}
