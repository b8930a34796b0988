/*
 * Holds one name and value pair as two settable strings.
 */
namespace Syrovio.T4TField.Utils
{
    public class ReportProperty
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
