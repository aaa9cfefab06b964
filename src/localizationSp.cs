using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An image whose sprite follows the language (Resources "Localization/spr_" + spriteName + "_" +
/// language, through SimpleLocalization's sprite cache). A LocalizationText can point at it to move
/// it beside its text.
/// </summary>
[RequireComponent(typeof(Image))]
public class localizationSp : LocalizationComponent
{
    public string spriteName;

    public RectTransform rectTransform
    {
        get { return transform as RectTransform; }
    }

    protected override void Initialize()
    {
    }

    protected override void OnLanguageChange(SystemLanguage language)
    {
        GetComponent<Image>().sprite = SimpleLocalization.Instance.GetSpriteByName(spriteName);
    }
}
