public static partial class StringExtensions
{
    // The text of a localization term in the current language; the term itself when it has none.
    public static string Localize(this string term)
    {
        if (string.IsNullOrEmpty(term))
            return term;
        string text = I2.Loc.LocalizationManager.GetTermTranslation(term);
        return string.IsNullOrEmpty(text) ? term : text;
    }
}
