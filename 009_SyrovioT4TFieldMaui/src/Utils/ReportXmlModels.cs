/*
 * Plain data holders for a parsed report: each feature has a name, an enabled flag and its named
 * value-unit properties, and the metadata holds the luminaire name and basic code.
 */
using System.Collections.Generic;

namespace Syrovio.T4TField.Maui.Utils
{
    public class ReportXmlFeature
    {

        /// <summary>
        /// Starts enabled with an empty property list, so a feature parsed without an Enabled
        /// attribute counts as enabled.
        /// </summary>
        public ReportXmlFeature()
        {
            this.Enabled = true;
            this.ReportProperties = new List<ReportXmlProperty>();
        }

        public ReportXmlFeature(bool isEnabled, string name)
        {
            this.Name = name;
            this.Enabled = isEnabled;
            this.ReportProperties = new List<ReportXmlProperty>();
        }

        public bool Enabled
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public IList<ReportXmlProperty> ReportProperties
        {
            get;
            set;
        }
    }

    public class ReportXmlProperty
    {
        public string Name
        {
            get;
            set;
        }

        public string Value
        {
            get;
            set;
        }

        public string Unit
        {
            get;
            set;
        }
    }

    public class ReportXmlMetaData
    {
        public string RptLuminaireName
        {
            get;
            set;
        }

        public string RptBasicCode
        {
            get;
            set;
        }
    }
}
