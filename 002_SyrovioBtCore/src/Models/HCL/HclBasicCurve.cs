/*
 * Holds a simplified light curve as public fields. The constructor presets four points: level 30
 * at 2700 from 8:00 to 13:00, then level 80 at 5400 from 15:00 to 18:00. It also sets a fade time
 * of 30 minutes, Id 0 and IsModified false.
 */
using Syrovio.Bt.Core.Models.Enums;
using System;
using System.Collections.Generic;

namespace Syrovio.Bt.Core.Models.HCL
{
    public class HclBasicCurve
    {
        public byte Id;
        public List<HclBasicPoint> HclBasicPoints;
        public int FadeTimeInMinutes;
        public bool IsModified;

        public HclBasicCurve()
        {
            HclBasicPoints = new List<HclBasicPoint>
            {
                new HclBasicPoint(HclBasicPointsConfigurationItems.BaseLevel)
                {
                    // TimeInTimeSpan stores whole minutes, so 8 hours is kept as TimeInMinutes
                    // 480.
                    LightLevel = 30, ColorTemperature = 2700, TimeInTimeSpan = new TimeSpan(8, 0, 0)
                },
                new HclBasicPoint(HclBasicPointsConfigurationItems.BaseLevel)
                {
                    LightLevel = 30, ColorTemperature = 2700, TimeInTimeSpan = new TimeSpan(13, 0, 0)
                },
                new HclBasicPoint(HclBasicPointsConfigurationItems.ActivationLevel)
                {
                    LightLevel = 80, ColorTemperature = 5400, TimeInTimeSpan = new TimeSpan(15, 0, 0)
                },
                new HclBasicPoint(HclBasicPointsConfigurationItems.ActivationLevel)
                {
                    LightLevel = 80, ColorTemperature = 5400, TimeInTimeSpan = new TimeSpan(18, 0, 0)
                }
            };

            this.FadeTimeInMinutes = 30;
            this.Id = 0;
            this.IsModified = false;
        }
    }
}
