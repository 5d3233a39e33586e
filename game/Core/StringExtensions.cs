using System.Text.RegularExpressions;

namespace Core
{
public static partial class StringExtensions
{
    // "house12" -> "house": numbered variants of a building share its sounds.
    public static string WithoutTrailingNumbers(this string value)
    {
        return value == null ? null : Regex.Replace(value, "[0-9]+$", string.Empty);
    }
}
}
