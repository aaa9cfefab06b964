using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Second version of LocalizationText: it only takes the font of its channel for the language, and
/// leaves text, spacing and size to the LocalizationOverrideExpand components on the same object.
/// </summary>
[RequireComponent(typeof(Text))]
public class LocalizationTextV2 : LocalizationComponent, ILocalizationTextOverrideAble
{
    public int fontChannel;

    private Text textComponent;
    private Font defaultFont;
    private int defaultFontSize;

    // The defaults are taken in Awake, not Initialize, because callers may Refresh before Start.
    private void Awake()
    {
        textComponent = GetComponent<Text>();
        defaultFont = textComponent.font;
        defaultFontSize = textComponent.fontSize;
    }

    protected override void Initialize()
    {
    }

    protected override void OnLanguageChange(SystemLanguage language)
    {
        // GetFont gives null when the channel has no font for the language; the text keeps its own.
        Font font = SimpleLocalization.Instance.GetFont(fontChannel);
        textComponent.font = font != null ? font : defaultFont;
        textComponent.fontSize = defaultFontSize;
        foreach (LocalizationOverrideExpand expand in GetComponents<LocalizationOverrideExpand>())
        {
            expand.OnLanguageChange(language, this);
        }
    }

    /// <summary>
    /// Applies the current language again, after a caller changed an expand's key or action. Before
    /// the texts are loaded it does nothing: the language listener applies them once they are.
    /// </summary>
    public void Refresh()
    {
        if (SimpleLocalization.Instance.IsLoad)
        {
            OnLanguageChange(SimpleLocalization.Instance.Language);
        }
    }

    public void SetText(string text)
    {
        textComponent.text = text;
    }

    public void SetLineSpacing(float lineSpacing)
    {
        textComponent.lineSpacing = lineSpacing;
    }

    public void SetFontScale(float scale)
    {
        textComponent.fontSize = (int)(defaultFontSize * scale);
    }
}
