/*
 * Toggle for one SystemLanguage. Start switches it on with the selected icon when it matches the
 * current language. ChangeLanguage switches the language through Facade and swaps the icon on
 * every change.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageChangeButton : MonoBehaviour
{
    public SystemLanguage language;

    private Image image;
    // Use this for initialization
    private void Start()
    {
        Toggle toggle = GetComponent<Toggle>();
        // The first Image found on this object or its children receives the icon sprite.
        image = GetComponentInChildren<Image>();
        if (SimpleLocalization.Instance.Language == language)
        {
            toggle.isOn = true;
            image.sprite = Facade.Instance.GetSprite("icon_select");

        }
        else
        {
            toggle.isOn = false;
        }



        toggle.onValueChanged.AddListener(ChangeLanguage);
    }

    public void ChangeLanguage(bool b)
    {
        if (b && SimpleLocalization.Instance.Language != language)
        {
            Facade.Instance.ChangeLanguage(language, gameObject);
        }
        image.sprite = Facade.Instance.GetSprite(b ? "icon_select" : "icon_normal");
    }
}
