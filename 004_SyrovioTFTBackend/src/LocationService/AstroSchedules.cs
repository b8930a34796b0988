/*
 * Mutable record for one schedule day: the date, two double values, the day's sunset and sunrise,
 * the four points sr2 to sr5 such as those CalculateScheduleValues produces, and whether the entry
 * may be edited. The parameterless constructor leaves every field at its default, and the other
 * copies each argument into the matching property.
 */
using System;
namespace Syrovio.TFTBackend.LocationService
{
    public class AstroSchedules
    {
        #region Constructor

        public AstroSchedules()
        {

        }

        /// <summary>
        /// Takes sunset before sunrise, while the properties list sunrise first.
        /// </summary>
        public AstroSchedules(DateTime date, double astroTime, double astroMidTime, DateTime sunSet, DateTime sunRise, DateTime sR2, DateTime sR3, DateTime sR4,
            DateTime sR5, bool isEditable)
        {
            // Values are stored as given, with no checks, so NaN times or default dates pass
            // through.
            AstroDate = date;
            AstroTime = astroTime;
            AstroMidTime = astroMidTime;
            DTScheduleSunSet = sunSet;
            DTScheduleSunRise = sunRise;
            DTScheduleTimeSR2 = sR2;
            DTScheduleTimeSR3 = sR3;
            DTScheduleTimeSR4 = sR4;
            DTScheduleTimeSR5 = sR5;
            IsEditable = isEditable;
        }

        #endregion

        #region PropertyMembers

        private DateTime astroDate;

        public DateTime AstroDate
        {
            get { return astroDate; }
            set { astroDate = value; }
        }

        private double astroTime;

        public double AstroTime
        {
            get { return astroTime; }
            set { astroTime = value; }
        }

        private double astroMidTime;

        public double AstroMidTime
        {
            get { return astroMidTime; }
            set { astroMidTime = value; }
        }

        private DateTime dtscheduleSunRise;

        public DateTime DTScheduleSunRise
        {
            get { return dtscheduleSunRise; }
            set { dtscheduleSunRise = value; }
        }

        private DateTime dtscheduleSunSet;

        public DateTime DTScheduleSunSet
        {
            get { return dtscheduleSunSet; }
            set { dtscheduleSunSet = value; }
        }

        private DateTime dtscheduleTimeSR2;

        public DateTime DTScheduleTimeSR2
        {
            get { return dtscheduleTimeSR2; }
            set { dtscheduleTimeSR2 = value; }
        }
        private DateTime dtscheduleTimeSR3;

        public DateTime DTScheduleTimeSR3
        {
            get { return dtscheduleTimeSR3; }
            set { dtscheduleTimeSR3 = value; }
        }
        private DateTime dtscheduleTimeSR4;

        public DateTime DTScheduleTimeSR4
        {
            get { return dtscheduleTimeSR4; }
            set { dtscheduleTimeSR4 = value; }
        }
        private DateTime dtscheduleTimeSR5;

        public DateTime DTScheduleTimeSR5
        {
            get { return dtscheduleTimeSR5; }
            set { dtscheduleTimeSR5 = value; }
        }
        /// <summary>
        /// Fixed chart range of 0 to 25 for every instance, independent of the stored values; 25 is
        /// also what AstroFadeTimeToDouble returns for "OO".
        /// </summary>
        public double YAxisMaxValue
        {
            get
            {
                return 25;
            }
        }
        public double YAxisMinValue
        {
            get
            {
                return 0;
            }
        }

        private bool isEditable;

        public bool IsEditable
        {
            get { return isEditable; }
            set { isEditable = value; }
        }
        #endregion
    }
}
