using System.Collections.Generic;

namespace Syrovio.TFTBackend.ConfigurationService.DataModel
{
    /// <summary>
    /// A named operating mode and the property values (by property name) that make it up.
    /// </summary>
    public class OperatingMode
    {
        public OperatingMode(string name)
        {
            Name = name;
            ReferencePropertyDictonary = new Dictionary<string, string>();
        }

        public string Name { get; }

        public Dictionary<string, string> ReferencePropertyDictonary { get; }
    }
}
