/*
 * Base for components that react to language changes. Start runs Initialize, subscribes
 * OnLanguageChange, and applies the current language at once if it is already loaded. OnDestroy
 * unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class LocalizationComponent : MonoBehaviour
{
    private void Start()
    {
        Initialize();
        SimpleLocalization.Instance.AddListener(OnLanguageChange);
        if (SimpleLocalization.Instance.IsLoad)
            OnLanguageChange(SimpleLocalization.Instance.Language);
    }

    private void OnDestroy()
    {
        SimpleLocalization.RemoveListener(OnLanguageChange);
    }

    protected abstract void Initialize();

    protected abstract void OnLanguageChange(SystemLanguage language);
}
