/*
 * Holds the display name and icon of one entry in the about list.
 */
namespace Syrovio.T4TField.Maui.Models;

public class AboutList
{
    public string Name { get; set; }
    public string Icon { get; set; }
}
