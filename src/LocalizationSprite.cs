/*
 * Caches sprites by name and language, loading each from Resources at
 * Localization/spr_<name>_<language> on its first request. When that load finds nothing, it falls
 * back to the default language's sprite. That fallback is returned but never stored under the
 * requested language, so every later call for that language loads again.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LocalizationSprite
{
    /// <summary>
    /// Outer key is the sprite name, inner key the language; inner entries are added only when a
    /// language-specific load succeeds.
    /// </summary>
    public Dictionary<string, Dictionary<SystemLanguage, Sprite>> dict = new Dictionary<string, Dictionary<SystemLanguage, Sprite>>();
    /// <summary>
    /// Working fields filled as out targets by each call; their values carry no meaning between
    /// calls.
    /// </summary>
    Dictionary<SystemLanguage, Sprite> spriteDict;
    private Sprite sprite;

    public Sprite GetSpriteByName(SystemLanguage language, string spriteName)
    {

        if (!dict.TryGetValue(spriteName, out spriteDict))
        {
            spriteDict = new Dictionary<SystemLanguage, Sprite>();
            // An empty inner dictionary is registered for every requested name, even if no sprite
            // for it is ever found.
            dict.Add(spriteName, spriteDict);
        }
        if (spriteDict.TryGetValue(language, out sprite))
        {
            return sprite;
        }

        // The enum name forms the suffix, so name "logo" with English loads
        // "Localization/spr_logo_English".
        sprite = Resources.Load<Sprite>("Localization/spr_" + spriteName + "_" + language);
        if (sprite == null)
        {

            var k_defaultLanguage = SimpleLocalization.Instance.k_defaultLanguage;
            // The default language is looked up in the cache first, though only direct loads are
            // ever added to it.
            if (!spriteDict.TryGetValue(k_defaultLanguage, out sprite))
            {
                sprite = Resources.Load<Sprite>("Localization/spr_" + spriteName + "_" + k_defaultLanguage);

            }
            return sprite;
        }
        else
        {
            spriteDict.Add(language, sprite);

            return sprite;
        }

    }
}
