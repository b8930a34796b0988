/*
 * A plain name and value pair with no rules on either.
 */
namespace Syrovio.T4TField.Maui.Utils;

public class ReportProperty
{
	public string Name { get; set; }
	public string Value { get; set; }
}
