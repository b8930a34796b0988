namespace Syrovio.T4TField.Maui.Utils;

/// <summary>
/// Small text helpers of the report code.
/// </summary>
public static class Utils
{
    /// <summary>
    /// Compares two texts, ignoring case and surrounding white space; two nulls are equal.
    /// </summary>
    public static bool StrCmpT(string first, string second)
    {
        return string.Equals(first?.Trim(), second?.Trim(), StringComparison.OrdinalIgnoreCase);
    }
}
