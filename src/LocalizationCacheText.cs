/*
 * Caches the localized Perfect, Good and Miss labels so callers can read them without a dictionary
 * lookup each time; the properties stay null until OnLanguageChange has run at least once.
 */
using UnityEngine;
using ArabicSupport;
public static class LocalizationCacheText
{
    public static string Prefect { get; private set; }
    public static string Good { get; private set; }

    public static string Miss { get; private set; }

    /// <summary>
    /// The language argument is ignored; the texts come from SimpleLocalization's current language,
    /// with Arabic shaping applied when that language is Arabic.
    /// </summary>
    public static void OnLanguageChange(SystemLanguage language)
    {
        Prefect = SimpleLocalization.Instance.GetTextFixArabic("Perfect");
        Good = SimpleLocalization.Instance.GetTextFixArabic("Good");
        Miss = SimpleLocalization.Instance.GetTextFixArabic("Miss");
    }
}
