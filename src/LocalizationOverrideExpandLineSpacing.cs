/*
 * Sets line spacing on a localized text target when the language changes: the first overrideList
 * entry for that language wins, otherwise defaultLineSpacing, 1 unless changed.
 */
using UnityEngine;

public class LocalizationOverrideExpandLineSpacing : LocalizationOverrideExpand
{
    [System.Serializable]
    public struct Pairs
    {
        public SystemLanguage language;
        public float lineSpacing;
    }

    public Pairs[] overrideList;
    public float defaultLineSpacing = 1;


    public override void OnLanguageChange(SystemLanguage language, ILocalizationTextOverrideAble able)
    {
        if (overrideList != null)
        {
            foreach (var i in overrideList)
            {
                if (language == i.language)
                {
                    able.SetLineSpacing(i.lineSpacing);
                    // Returning here keeps the default from overwriting a match, so later
                    // duplicate entries for the same language are ignored.
                    return;
                }
            }
        }

        able.SetLineSpacing(defaultLineSpacing);
    }
}
