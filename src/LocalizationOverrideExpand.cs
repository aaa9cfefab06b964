using UnityEngine;

/// <summary>
/// One per-language tweak beside a LocalizationTextV2 on the same object; the text calls every one
/// of them, in component order, whenever the language changes or it is refreshed.
/// </summary>
public abstract class LocalizationOverrideExpand : MonoBehaviour
{
    public abstract void OnLanguageChange(SystemLanguage language, ILocalizationTextOverrideAble able);
}
