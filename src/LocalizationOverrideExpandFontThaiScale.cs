using UnityEngine;

/// <summary>
/// Thai glyphs come out small in the shared font, so Thai text is drawn at thaiScale times its own
/// size; every other language gets its own size back. The GM command "thai@f" tunes the scale.
/// </summary>
public class LocalizationOverrideExpandFontThaiScale : LocalizationOverrideExpand
{
    public static float thaiScale = 1.2f;

    public override void OnLanguageChange(SystemLanguage language, ILocalizationTextOverrideAble able)
    {
        able.SetFontScale(language == SystemLanguage.Thai ? thaiScale : 1f);
    }
}
