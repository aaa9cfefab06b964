using ArabicSupport;
using UnityEngine;

/// <summary>
/// Supplies the text for key; onLanguageChangeAction, when set, reworks the translation first (for
/// example string.Format with a number), and Arabic is shaped after it.
/// </summary>
public class LocalizationOverrideExpandText : LocalizationOverrideExpand
{
    [TextArea]
    public string key;

    public System.Func<string, string> onLanguageChangeAction;

    public override void OnLanguageChange(SystemLanguage language, ILocalizationTextOverrideAble able)
    {
        string text = SimpleLocalization.Instance.GetText(key, language);
        if (onLanguageChangeAction != null)
        {
            text = onLanguageChangeAction(text);
        }
        able.SetText(language == SystemLanguage.Arabic ? ArabicFixer.Fix(text) : text);
    }
}
