/*
 * Converts between the eight-point HCL curve used by the Basic view and a compact form. The
 * compact form has four time points that share one fade time and two level and color-temperature
 * pairs. HclCurve2HclBasicCurve reads the two pairs from curve points 0 and 1, the fade time from
 * the gap between them, and the four start times from points 0, 2, 4 and 6. HclBasicCurve2HclCurve
 * expands each basic point into two curve points, its start time and that time plus the fade,
 * alternating the low and high values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using static Syrovio.Bt.Core.ControllerCommunication.BleParameters.HCL.CurveConfigurator;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Models.HCL;

namespace Syrovio.Bt.Core.Utils.HCL
{
    public class HclBasicCurveAdapter
    {
        public HclBasicCurve HclCurve2HclBasicCurve(HclCurve hclCurve)
        {
            // Only a Basic-view curve with exactly eight points is converted. A null point list
            // also yields null, because the null-conditional count is then not 8.
            if (hclCurve.SetView != CurvesSetView.Basic || hclCurve.Points?.Count != 8)
            {
                return null;
            }

            HclBasicCurve hclBasicCurve = new HclBasicCurve()
            {
                Id = hclCurve.Id,
                FadeTimeInMinutes = GetFadeTimeInMinutesFromHclCurve(hclCurve),
                HclBasicPoints = GetHclBasicPointsFromHclCurve(hclCurve)
            };

            return hclBasicCurve;
        }

        /// <summary>
        /// The basic curve needs at least three points, since the expansion reads values from
        /// points 0 and 2; it yields two curve points per basic point.
        /// </summary>
        public HclCurve HclBasicCurve2HclCurve(HclBasicCurve hclBasicCurve)
        {
            HclCurve hclCurve = new HclCurve
            {
                SetView = CurvesSetView.Basic,
                CurveType = CurveTypes.LightLevelColorTemperature,
                Points = GetHclPointsFromHclBasicCurve(hclBasicCurve),
                Id = hclBasicCurve.Id
            };

            return hclCurve;
        }

        private ObservableCollection<HclPoint> GetHclPointsFromHclBasicCurve(HclBasicCurve hclBasicCurve)
        {
            ObservableCollection<HclPoint> hclPoints = new ObservableCollection<HclPoint>();
            // The three lists used below each add two entries per basic point, so they share this
            // length; each list is rebuilt on every iteration.
            int pointCount = GetTimeStampsFromHclBasicCurve(hclBasicCurve).Count;
            for (int i = 0; i < pointCount; i++)
            {
                hclPoints.Add(new HclPoint
                {
                    TimeInTimeSpan = GetTimeStampsFromHclBasicCurve(hclBasicCurve)[i],
                    ColorTemperature = GetColorTemperaturesFromHclBasicCurve(hclBasicCurve)[i],
                    LightLevel = GetLightLevelsFromHclBasicCurve(hclBasicCurve)[i]
                });
            }

            return hclPoints;
        }

        private List<HclBasicPoint> GetHclBasicPointsFromHclCurve(HclCurve hclCurve)
        {
            // Basic points 0 and 1 take curve point 0's level and color temperature, and points 2
            // and 3 take curve point 1's. Their times come from curve points 0, 2, 4 and 6.
            return new List<HclBasicPoint>(4)
            {
                new HclBasicPoint(HclBasicPointsConfigurationItems.BaseLevel) {
                    ColorTemperature = GetCTsFromHclCurve(hclCurve)[0],
                    LightLevel = GetLevelsFromHclCurve(hclCurve)[0],
                    TimeInTimeSpan = GetTimingsFromHclCurve(hclCurve)[0]
                },
                new HclBasicPoint(HclBasicPointsConfigurationItems.BaseLevel) {
                    ColorTemperature = GetCTsFromHclCurve(hclCurve)[0],
                    LightLevel = GetLevelsFromHclCurve(hclCurve)[0],
                    TimeInTimeSpan = GetTimingsFromHclCurve(hclCurve)[1]
                },
                new HclBasicPoint(HclBasicPointsConfigurationItems.ActivationLevel) {
                    ColorTemperature = GetCTsFromHclCurve(hclCurve)[1],
                    LightLevel = GetLevelsFromHclCurve(hclCurve)[1],
                    TimeInTimeSpan = GetTimingsFromHclCurve(hclCurve)[2]
                },
                new HclBasicPoint(HclBasicPointsConfigurationItems.ActivationLevel) {
                    ColorTemperature = GetCTsFromHclCurve(hclCurve)[1],
                    LightLevel = GetLevelsFromHclCurve(hclCurve)[1],
                    TimeInTimeSpan = GetTimingsFromHclCurve(hclCurve)[3]
                }
            };
        }

        private int GetFadeTimeInMinutesFromHclCurve(HclCurve hclCurve)
        {
            // The fade time is the gap between the first two curve points; for example,
            // TimeInMinutes values of 360 and 390 give 30.
            return hclCurve.Points[1].TimeInMinutes - hclCurve.Points[0].TimeInMinutes;
        }

        private byte[] GetLevelsFromHclCurve(HclCurve hclCurve)
        {
            byte minLevel = hclCurve.Points[0].LightLevel;
            byte maxLevel = hclCurve.Points[1].LightLevel;

            return new byte[] { minLevel, maxLevel };
        }

        private UInt16[] GetCTsFromHclCurve(HclCurve hclCurve)
        {
            UInt16 minCT = hclCurve.Points[0].ColorTemperature;
            UInt16 maxCT = hclCurve.Points[1].ColorTemperature;

            return new UInt16[] { minCT, maxCT};
        }

        private TimeSpan[] GetTimingsFromHclCurve(HclCurve hclCurve)
        {
            return new TimeSpan[] { hclCurve.Points[0].TimeInTimeSpan, hclCurve.Points[2].TimeInTimeSpan,
                hclCurve.Points[4].TimeInTimeSpan, hclCurve.Points[6].TimeInTimeSpan};
        }

        private List<TimeSpan> GetTimeStampsFromHclBasicCurve(HclBasicCurve hclBasicCurve)
        {
            List<TimeSpan> timeStamps = new List<TimeSpan>();
            for (int i = 0; i < hclBasicCurve.HclBasicPoints.Count; i++)
            {
                // With a fade of 30 and basic times 06:00, 08:00, 18:00 and 20:00, this gives
                // 06:00, 06:30, 08:00, 08:30, 18:00, 18:30, 20:00 and 20:30.
                timeStamps.Add(hclBasicCurve.HclBasicPoints[i].TimeInTimeSpan); 
                timeStamps.Add(hclBasicCurve.HclBasicPoints[i].TimeInTimeSpan 
                               + TimeSpan.FromMinutes(hclBasicCurve.FadeTimeInMinutes));
            }

            return timeStamps;
        }

        private List<byte> GetLightLevelsFromHclBasicCurve(HclBasicCurve hclBasicCurve)
        {
            List<byte> lightLevels = new List<byte>();
            byte minLevel = hclBasicCurve.HclBasicPoints[0].LightLevel;
            // The high level comes from basic point 2, the first ActivationLevel entry built by
            // GetHclBasicPointsFromHclCurve.
            byte maxLevel = hclBasicCurve.HclBasicPoints[2].LightLevel;
            bool switchCase = true;
            for (int i = 0; i < hclBasicCurve.HclBasicPoints.Count; i++)
            {
                // The pattern flips with each basic point. Four points give min, max, max, min,
                // min, max, max, min, so the level rises after the first and third times and falls
                // after the second and fourth.
                lightLevels.Add(switchCase ? minLevel : maxLevel);
                lightLevels.Add(switchCase ? maxLevel : minLevel);
                switchCase = !switchCase;
            }

            return lightLevels;
        }

        private List<ushort> GetColorTemperaturesFromHclBasicCurve(HclBasicCurve hclBasicCurve)
        {
            List<ushort> colorTemperatures = new List<ushort>();
            ushort minCT = hclBasicCurve.HclBasicPoints[0].ColorTemperature;
            // Color temperatures follow the same min/max alternation as the light levels, using
            // basic points 0 and 2.
            ushort maxCT = hclBasicCurve.HclBasicPoints[2].ColorTemperature;
            bool switchCase = true;
            for (int i = 0; i < hclBasicCurve.HclBasicPoints.Count; i++)
            {
                colorTemperatures.Add(switchCase ? minCT : maxCT);
                colorTemperatures.Add(switchCase ? maxCT : minCT);
                switchCase = !switchCase;
            }

            return colorTemperatures;
        }
    }
}
