/// <summary>
/// The text that LocalizationOverrideExpand components write to on a language change
/// (LocalizationTextV2 implements it).
/// </summary>
public interface ILocalizationTextOverrideAble
{
    void SetText(string text);

    void SetLineSpacing(float lineSpacing);

    /// <summary>
    /// Sets the font size to the text's own size times scale; 1 gives the size back.
    /// </summary>
    void SetFontScale(float scale);
}
