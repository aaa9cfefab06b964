/*
 * Resizes its RectTransform per language. The first overrideList entry matching the language
 * supplies sizeDelta; otherwise the size captured in Initialize is restored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LocalizationOverrideRectSize : LocalizationComponent
{
    private Vector2 defaultSize;

    private RectTransform rectTransform;

    public List<LocalizationText.RectSizeMatch> overrideList = new List<LocalizationText.RectSizeMatch>();

    protected override void Initialize()
    {
        rectTransform = GetComponent<RectTransform>();
        // Captured once before any language is applied, so this is the authored size used as the
        // fallback.
        defaultSize = rectTransform.sizeDelta;
    }

    protected override void OnLanguageChange(SystemLanguage language)
    {
        Vector2 rectSize = defaultSize;
        foreach (LocalizationText.RectSizeMatch sizeMatch in overrideList)
        {
            if (sizeMatch.language == language)
            {
                rectSize = sizeMatch.rectSize;
                break;
            }
        }
        rectTransform.sizeDelta = rectSize;
    }
}
