/*
 * Localizes a UI Text. On each language change it fetches the translation for key, picks a font
 * from the SimpleLocalization font channels, and sets size and rect from per-language overrides
 * and many key-specific rules. It also moves a FollowKey object beside the text. Initialize
 * captures the starting font, size, style, rect size and position that these steps rebuild from,
 * and OnLanguageChange uses those captures, so Initialize must have run first. UpdateText
 * refreshes only the string, waiting in a coroutine until localization has loaded. func, when set,
 * rewrites the translated string, and Arabic output also goes through ArabicFixer.
 */
using System.Collections;
using System.Collections.Generic;
using ArabicSupport;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Awake and OnLanguageChange fetch the Text with GetComponent, so the attribute makes sure one is
/// present.
/// </summary>
[RequireComponent(typeof(Text))]
public class LocalizationText : LocalizationComponent
{

    private Text textComponent;

    [TextArea]
    public string key;

    /// <summary>
    /// Both lengths are pixel advance sums, recomputed on every language change.
    /// </summary>
    public float EnglishLength;
    public float CurrentLength;

    public int fontChannel;
    /// <summary>
    /// Only its anchoredPosition is set, to an x offset scaled by a proportion, and for most keys a
    /// y of 0.
    /// </summary>
    public GameObject FollowKey;
    [System.Serializable]
    public class RectSizeMatch
    {
        public SystemLanguage language;
        public Vector2 rectSize;
    }

    [System.Serializable]
    public class FontSizeMatch
    {
        public SystemLanguage language;
        public int fontSize;
    }

    /// <summary>
    /// For both override lists only the first entry matching the language is used; languages with
    /// no entry keep the captured defaults.
    /// </summary>
    public List<RectSizeMatch> overrideRectSize = new List<RectSizeMatch>();
    public List<FontSizeMatch> overrideFontSize = new List<FontSizeMatch>();

    /// <summary>
    /// Applied to the translated string before display, and before ArabicFixer for Arabic.
    /// </summary>
    public System.Func<string, string> func;
    private Vector2 defaultRectSize;
    private int defaultFontSize;
    private FontStyle defaultFontStyle;
    private Vector3 defaultSpPosition;

    /// <summary>
    /// Set while a WaitLoad coroutine is pending, so repeated UpdateText calls before loading
    /// finishes start only one.
    /// </summary>
    private bool waitUpdate;
    private RectTransform rectTransform;

    /// <summary>
    /// Its position is reset from defaultSpPosition on each language change rather than moved step
    /// by step.
    /// </summary>
    public localizationSp localizationSp;

    private void Awake()
    {
        textComponent = GetComponent<Text>();
    }

    private Font defaultFont;
    /// <summary>
    /// Asks the font to put the characters into its texture at the text's size and style, then sums
    /// each character's horizontal advance. The result is whole pixels returned as a float. It
    /// measures with whatever font and size the Text holds at that moment.
    /// </summary>
    private float CalculateLengthOfText(string message, Text tex)
    {
        int totalLength = 0;

        Font myFont = tex.font;
        myFont.RequestCharactersInTexture(message, tex.fontSize, tex.fontStyle);
        CharacterInfo characterInfo = new CharacterInfo();

        char[] arr = message.ToCharArray();

        foreach (char c in arr)
        {
            myFont.GetCharacterInfo(c, out characterInfo, tex.fontSize);
            totalLength += characterInfo.advance;
        }

        return totalLength;
    }
    /// <summary>
    /// Captures the designer-set rect size, font, anchored position, size and style, and the sp
    /// position if present. OnLanguageChange starts from these, so changes don't pile up across
    /// several language switches.
    /// </summary>
    protected override void Initialize()
    {
        rectTransform = GetComponent<RectTransform>();
        defaultRectSize = rectTransform.sizeDelta;
        defaultFont = textComponent.font;
        currenty = (textComponent.transform as RectTransform).anchoredPosition;
        defaultFontSize = textComponent.fontSize;
        defaultFontStyle = textComponent.fontStyle;
        if (localizationSp != null)
            defaultSpPosition = localizationSp.rectTransform.anchoredPosition3D;
    }
    private float fontSize;
    Vector2 currenty;
    static Dictionary<string, int> kh;
    /// <summary>
    /// Rebuilds the look in a fixed order. It sets the font, then the override size, then
    /// key-specific sizes. The FollowKey block may change the size again, and the final size rules
    /// run last. Each later step can overwrite an earlier one. Both widths are measured before the
    /// font and size are switched, so they use the settings left by the previous change.
    /// </summary>
    protected override void OnLanguageChange(SystemLanguage language)
    {
        EnglishLength = CalculateLengthOfText(key, textComponent);
        CurrentLength = CalculateLengthOfText(SimpleLocalization.Instance.GetText(key), textComponent);
        // The translation's width as a share of key's width; 1.5 means the translation is half
        // again as wide. An empty key gives 0/0, which is NaN and fails every comparison below.
        float proportion = CurrentLength / EnglishLength;

        // The color is read here and written back once the font and size are set.
        var c = GetComponent<Text>().color;
        if (language == SystemLanguage.English)
        {

            // fontChannelList must hold at least three channels; channel 2 marks the bold variant
            // and keeps it for English. The style set for another language goes back to the
            // text's own.
            textComponent.fontStyle = defaultFontStyle;
            if (defaultFont == SimpleLocalization.Instance.fontChannelList[2].fontInfoList[0].font)
            {
                textComponent.font = SimpleLocalization.Instance.fontChannelList[2].fontInfoList[0].font;
            }
            else
            {
                // Any other default font is shown in channel 0 for English.
                textComponent.font = SimpleLocalization.Instance.fontChannelList[0].fontInfoList[0].font;
            }
        }
        else
        {

            if (defaultFont == SimpleLocalization.Instance.fontChannelList[2].fontInfoList[0].font)
            {
                textComponent.fontStyle = FontStyle.Bold;
            }
            else
            {
                textComponent.fontStyle = FontStyle.Normal;
            }
            // Every non-English language uses channel 1. A text whose default font is channel 2
            // keeps its bold look through style rather than font.
            textComponent.font = SimpleLocalization.Instance.fontChannelList[1].fontInfoList[0].font;
        }


        // Starting from the captured size keeps the previous language's size from carrying over.
        int realFontsize = defaultFontSize;
        foreach (var i in overrideFontSize)
        {
            if (i.language == language)
            {
                if (proportion > 1)
                {
                    // A wider translation shrinks the size to keep its width; for example an
                    // override of 40 with proportion 1.25 gives 32.
                    realFontsize = (int)(i.fontSize / proportion);
                }
                else
                {
                    realFontsize = i.fontSize;
                }

                // Only the first matching override is used.
                break;
            }
        }

        textComponent.fontSize = realFontsize;

        textComponent.color = c;

        // The key-specific sizes below run after the override and replace it for the listed
        // languages. Later blocks can overwrite earlier ones, so Free in German ends at 32, not
        // 25.
        if (key == "Try")
        {
            if (language == SystemLanguage.German || language == SystemLanguage.Russian)
            {
                textComponent.fontSize = 25;
            }
            else
            {
                textComponent.fontSize = realFontsize;
            }

        }

        if (key == "Free")
        {
            if (language == SystemLanguage.Vietnamese || language == SystemLanguage.Russian || language == SystemLanguage.German || language == SystemLanguage.Thai)
            {
                textComponent.fontSize = 25;
            }
            else
            {
                textComponent.fontSize = realFontsize;
            }
        }

        // LEVEL UP ignores realFontsize: it is 66, 58 or 75 depending on language only.
        if (key == "LEVEL UP")
        {
            if (language == SystemLanguage.German || language == SystemLanguage.Portuguese || language == SystemLanguage.Spanish)
            {
                textComponent.fontSize = 66;

            }
            else if (language == SystemLanguage.Russian)
            {
                textComponent.fontSize = 58;
            }
            else
            {
                textComponent.fontSize = 75;
            }
        }
        // Equipped and Equip keep realFontsize for any language not named here.
        if (key == "Equipped")
        {
            if (language == SystemLanguage.Vietnamese)
                textComponent.fontSize = 35;
            if (language == SystemLanguage.Thai)
                textComponent.fontSize = 50;
            if (language == SystemLanguage.Russian || language == SystemLanguage.Italian)
                textComponent.fontSize = 40;
        }
        if (key == "Equip")
        {
            if (language == SystemLanguage.Thai)
                textComponent.fontSize = 50;
            if (language == SystemLanguage.Russian || language == SystemLanguage.Italian)
                textComponent.fontSize = 40;
            if (language == SystemLanguage.Vietnamese)
                textComponent.fontSize = 35;
        }
        if (key == "Free" && language == SystemLanguage.German)
        {
            textComponent.fontSize = 32;
        }
        if (key == "NO POP-UP ADs" && language == SystemLanguage.Vietnamese)
        {
            textComponent.fontSize = 40;
        }
        if (key == "TRIPLE REWARDS!" && language == SystemLanguage.Vietnamese)
        {
            textComponent.fontSize = 40;
        }
        if (language == SystemLanguage.Spanish)
        {
            if (key == "Get Free" || key == "Remove Pop-up ADs")
            {
                textComponent.fontSize = 48;
            }
        }

        // Starts from the captured rect size, replaced by the first override for the language.
        Vector2 realRectSize = defaultRectSize;
        foreach (var i in overrideRectSize)
        {
            if (i.language == language)
            {
                realRectSize = i.rectSize;
                break;
            }
        }

        rectTransform.sizeDelta = realRectSize;

        if (language == SystemLanguage.Arabic)
        {
            // ArabicFixer runs on the result of func, so func always sees the unshaped
            // translation.
            textComponent.text = ArabicFixer.Fix(func != null ? func(SimpleLocalization.Instance.GetText(key)) : SimpleLocalization.Instance.GetText(key));
        }
        else
        {

            textComponent.text = func != null ? func(SimpleLocalization.Instance.GetText(key)) : SimpleLocalization.Instance.GetText(key);
        }

        // desOffset starts at 0, so a key with no case below puts FollowKey at x 0.
        if (FollowKey != null)
        {

            #region 特殊偏移调整
            Vector2 anchorPoint = (FollowKey.transform as RectTransform).anchoredPosition;
            float desOffset = 0;
            switch (key)
            {
                // proportion is recomputed as width over 768, and any value above 1.2 drops to
                // 1.15. The language table then replaces it. English, Japanese and unlisted
                // languages keep the computed value, and Chinese keeps 0.95. For example, width
                // 900 in English gives 1.171875, y 22.5 and x -468.75.
                case "addetail":
                    float desY = 0;
                    desOffset = -400;
                    proportion = CurrentLength / 768;
                    if (proportion > 1.2f)
                    {
                        proportion = 1.15f;
                    }
                    if (language == SystemLanguage.ChineseSimplified || language == SystemLanguage.ChineseTraditional)
                    {
                        proportion = 0.95f;
                    }

                    switch (language)
                    {
                        case SystemLanguage.Arabic:
                            proportion = 0.85f;
                            break;
                        case SystemLanguage.English:
                            break;
                        case SystemLanguage.French:
                            proportion = 0.85f;
                            break;
                        case SystemLanguage.German:
                            proportion = 0.9f;
                            break;
                        case SystemLanguage.Indonesian:
                            proportion = 1f;
                            break;
                        case SystemLanguage.Italian:
                            proportion = 0.9f;
                            break;
                        case SystemLanguage.Japanese:
                            break;
                        case SystemLanguage.Korean:
                            proportion = 1f;
                            break;
                        case SystemLanguage.Portuguese:
                            proportion = 0.7f;
                            break;
                        case SystemLanguage.Russian:
                            proportion = 1.05f;
                            break;
                        case SystemLanguage.Spanish:
                            proportion = 1.05f;
                            break;
                        case SystemLanguage.Thai:
                            proportion = 0.85f;
                            break;
                        case SystemLanguage.Vietnamese:
                            proportion = 1.05f;
                            break;
                        case SystemLanguage.ChineseSimplified:
                            break;
                        case SystemLanguage.ChineseTraditional:
                            break;
                        default:
                            break;
                    }

                    // Widths of 840 or more also raise FollowKey by 22.5.
                    if (CurrentLength >= 840)
                    {
                        desY = 22.5f;
                    }
                    (FollowKey.transform as RectTransform).anchoredPosition = new Vector2(desOffset * proportion, desY);
                    break;
                // The measured proportion is capped at 2, and Russian is forced to 2.27. With 1.5,
                // FollowKey lands at -36.9 × 1.5 = -55.35. The text itself moves to x 126 for
                // German and Russian, otherwise to x 136.
                case "Try":
                    desOffset = -36.9f;

                    if (proportion >= 2)
                    {
                        proportion = 2;
                    }
                    if (language == SystemLanguage.Russian)
                    { proportion = 2.27f; }
                    if (language == SystemLanguage.German || language == SystemLanguage.Russian)
                    {
                        (textComponent.transform as RectTransform).anchoredPosition = new Vector2(126f, 0);
                    }
                    else
                    {

                        (textComponent.transform as RectTransform).anchoredPosition = new Vector2(136f, 0);
                    }

                    break;
                // The proportion is clamped to between 1 and 1.53, and any value from 1.5 up
                // becomes 1.53. The language checks that follow then replace it, so Russian gets
                // 1.55 and English 1.
                case "Frees":
                    desOffset = -55;
                    if (proportion >= 1.5f)
                    {

                        proportion = 1.53f;
                    }


                    if (proportion <= 1)
                    {
                        proportion = 1;
                    }
                    if (language == SystemLanguage.English)
                    {
                        // The lineSpacing set in this case is replaced after the switch by the
                        // general English-or-other rule.
                        textComponent.lineSpacing = 0.1f;
                    }
                    else
                    {
                        textComponent.lineSpacing = 1f;
                    }
                    // Keeps the text's x and sets y to 10 for Arabic, 0 otherwise, so repeated
                    // changes don't drift.
                    var v = (textComponent.transform as RectTransform).anchoredPosition;
                    if (language == SystemLanguage.Arabic)
                    {
                        (textComponent.transform as RectTransform).anchoredPosition = new Vector2(v.x, 10);
                        proportion = 0.75f;
                    }
                    else
                    {
                        (textComponent.transform as RectTransform).anchoredPosition = new Vector2(v.x, 0);
                    }
                    if (language == SystemLanguage.German)
                    {
                        proportion = 1.61f;
                        textComponent.fontSize = 45;
                    }

                    // A FollowKey named "Wel" gets size 51, but the Thai and Vietnamese sizes
                    // below come later and win.
                    if (FollowKey.name == "Wel")
                    {
                        textComponent.fontSize = 50 + 1;
                    }

                    if (language == SystemLanguage.Thai)
                    {
                        textComponent.fontSize = 50;
                    }
                    if (language == SystemLanguage.Vietnamese)
                    {
                        textComponent.fontSize = 40;
                    }
                    if (language == SystemLanguage.English)
                    {
                        proportion = 1;
                    }
                    if (language == SystemLanguage.Russian || language == SystemLanguage.French || language == SystemLanguage.Spanish || language == SystemLanguage.Indonesian)
                    {
                        proportion = 1.55f;
                    }
                    break;
                //Free
                case "Free":
                    // Unlike the previous case, there is no lower clamp, so narrower translations
                    // keep a proportion below 1.
                    desOffset = -48;
                    if (proportion >= 1.5f)
                    {

                        proportion = 1.53f;
                    }

                    if (language == SystemLanguage.English)
                    {
                        textComponent.lineSpacing = 0.1f;
                    }
                    else
                    {
                        textComponent.lineSpacing = 1f;
                    }
                    var v1 = (textComponent.transform as RectTransform).anchoredPosition;
                    if (language == SystemLanguage.Arabic)
                    {
                      (textComponent.transform as RectTransform).anchoredPosition = new Vector2(v1.x,10);
                        proportion = 0.75f;
                    }
                    else
                    {
                        (textComponent.transform as RectTransform).anchoredPosition = new Vector2(v1.x, 0);
                    }
                    if (language == SystemLanguage.German)
                    {
                        proportion = 1.61f;
                    }

                    if (FollowKey.name == "Wel")
                    {
                        textComponent.fontSize = 50 + 1;
                    }

                    if (language == SystemLanguage.Thai)
                    {
                        textComponent.fontSize = 50;
                    }
                    if (language == SystemLanguage.Vietnamese)
                    {
                        textComponent.fontSize = 40;
                    }

                    // Russian gets 30 here, replacing the 25 set earlier for Free. FollowKey lands
                    // at -48 × 1.7 = -81.6.
                    if (language == SystemLanguage.Russian)
                    {
                        textComponent.fontSize = 30;
                        proportion = 1.7f;
                    }

                    if (language == SystemLanguage.Indonesian)
                    {
                        proportion = 1.53f;
                    }
                    break;
                //DOUBLE YOUR REWARDS!
                case "DOUBLE YOUR REWARDS!":
                    // The measured proportion is discarded for a fixed 1.25 that the languages
                    // below replace. English gets 1.2, giving x -127.2.
                    desOffset = -106;
                    textComponent.fontStyle = FontStyle.Bold; textComponent.fontSize = 42;
                    proportion = 1.25f;

                    if (language == SystemLanguage.German)
                    {
                        proportion = 1.48f;
                        textComponent.fontSize = 38;
                    }
                    if (language == SystemLanguage.Italian)
                    {
                        proportion = 1.48f;
                    }
                    if (language == SystemLanguage.Spanish)
                    {
                        proportion = 1.51f;
                        textComponent.fontSize = 38;
                    }
                    if (language == SystemLanguage.Russian)
                    {
                        proportion = 1f + 0.06f;
                    }
                    if (language == SystemLanguage.ChineseTraditional || language == SystemLanguage.ChineseSimplified)
                    {
                        proportion = 0.95f;
                    }
                    if (language == SystemLanguage.English)
                    {
                        textComponent.fontSize = 48;
                        proportion = 1.2f;
                        textComponent.lineSpacing = 1f;
                    }
                    break;
                //Continue
                case "Continue":
                    // With proportion 1, desOffset is the final x. Languages not listed below,
                    // such as French or Indonesian, stay at 0.
                    proportion = 1; textComponent.fontStyle = FontStyle.Bold; textComponent.fontSize = 46;
                    if (language == SystemLanguage.Portuguese || language == SystemLanguage.Vietnamese || language == SystemLanguage.English || language == SystemLanguage.German || language == SystemLanguage.Spanish)
                    {
                        desOffset = -25;

                    }
                    if (language == SystemLanguage.Thai)
                    {
                        textComponent.fontSize = 50;
                        desOffset = -55;
                    }
                    if (language == SystemLanguage.Italian)
                    {
                        desOffset = -35;
                    }
                    if (language == SystemLanguage.Arabic || language == SystemLanguage.Korean || language == SystemLanguage.ChineseSimplified || language == SystemLanguage.ChineseTraditional || language == SystemLanguage.Japanese)
                    {
                        desOffset = -65;
                    }
                    if (language == SystemLanguage.Russian)
                    {
                        desOffset = 0;
                        textComponent.fontSize = 45;
                    }
                    break;
                //Get
                case "Get":
                    proportion = 1;
                    textComponent.fontStyle = FontStyle.Bold;
                    // Needs a sibling named "Icon (1)" under the text's parent. Find returns null
                    // if it is absent, and the listed languages would then throw.
                    var btn = textComponent.transform.parent.Find("Icon (1)") as RectTransform;

                    switch (language)
                    {
                        case SystemLanguage.Arabic:
                            desOffset = 23;
                            btn.anchoredPosition = new Vector2(-164, 0);
                            break;
                        case SystemLanguage.English:
                            desOffset = -55;
                            btn.anchoredPosition = new Vector2(-85, 0);
                            break;
                        case SystemLanguage.German:
                            desOffset = 3;
                            btn.anchoredPosition = new Vector2(-146, 0);
                            break;
                        case SystemLanguage.Italian:
                            desOffset = 12;
                            btn.anchoredPosition = new Vector2(-150, 0);
                            break;
                        case SystemLanguage.Japanese:
                            desOffset = -33;
                            btn.anchoredPosition = new Vector2(-104, 0);
                            break;
                        case SystemLanguage.Korean:
                            desOffset = -40;
                            btn.anchoredPosition = new Vector2(-106, 0);
                            break;
                        case SystemLanguage.Portuguese:
                            desOffset = -30;
                            btn.anchoredPosition = new Vector2(-115, 0);
                            break;
                        case SystemLanguage.Russian:
                            desOffset = 23;
                            btn.anchoredPosition = new Vector2(-164, 0);
                            break;
                        case SystemLanguage.Spanish:
                            desOffset = 3;
                            btn.anchoredPosition = new Vector2(-146, 0);
                            break;
                        case SystemLanguage.Thai:
                            desOffset = -36;
                            btn.anchoredPosition = new Vector2(-106, 0);
                            break;
                        case SystemLanguage.Vietnamese:
                            desOffset = -28;
                            btn.anchoredPosition = new Vector2(-112, 0);
                            break;
                        case SystemLanguage.ChineseSimplified:
                            desOffset = -33;
                            btn.anchoredPosition = new Vector2(-104, 0);
                            break;
                        case SystemLanguage.ChineseTraditional:
                            desOffset = -33;
                            btn.anchoredPosition = new Vector2(-104, 0);
                            break;
                        // Unlisted languages leave desOffset 0 and the icon where it was.
                        default:
                            break;
                    }
                    break;
                //Diamonds
                case "Diamonds":
                    // A positive offset scaled by the measured proportion: 1.3 gives x 156, and
                    // the listed languages at 0.55 give 66.
                    desOffset = 120;
                    if (language == SystemLanguage.Arabic || language == SystemLanguage.ChineseSimplified || language == SystemLanguage.ChineseTraditional || language == SystemLanguage.Thai)
                    {
                        proportion = 0.55f;
                    }
                    break;
                default:
                    break;
            }

            // Places FollowKey for every key except addetail, which set its own x and y above.
            if (key != "addetail")
            {
                (FollowKey.transform as RectTransform).anchoredPosition = new Vector2(desOffset * proportion, 0);
            }

            #endregion
        }
        // This runs after the switch, so it replaces the lineSpacing set by the Frees, Free and
        // DOUBLE YOUR REWARDS! cases.
        if (language == SystemLanguage.English)
        {
            textComponent.lineSpacing = 0.1f;
        }
        else
        {
            textComponent.lineSpacing = 1f;
        }
        // These exact key strings, spacing included, get spacing 1 in every language.
        if (key == "This is a music game. Please use  headphones for best experience." || key == "Need {0}% more to get 100% achievemnet" || key == "Need { 0}% more to get New Best!" || key == "New High Score:{0}!! Can you Beat me like a Master of Rhythm?" || key == "The only chance to get double rewards in this song, tap to get now!" || key == "DOUBLE YOUR REWARDS!" || key == "Double click to quit" || key == "Request failed, please try later." || key == "TRIPLE REWARDS!")
        {
            textComponent.lineSpacing = 1f;
        }

        #region 特殊大小调整
        // These run last and override every earlier size for the key. French Loading becomes 80%
        // of realFontsize, so 40 becomes 32.
        if (language == SystemLanguage.French)
        {
            if (key == "Loading")
            {
                textComponent.fontSize = (int)(realFontsize * 0.8f);
            }
        }
        if (language == SystemLanguage.Indonesian)
        {
            if (key == "Required")
            {
                textComponent.fontSize = 30;
            }
        }
        #endregion

        if (localizationSp != null)
        {
            // Set 20 to the right of where it started, so each change leaves it at the same place.
            localizationSp.rectTransform.anchoredPosition3D = defaultSpPosition + new Vector3(20, 0, 0);
        }
    }

    /// <summary>
    /// Changes only the string, not the font, size or layout. Before localization has loaded, it
    /// starts one WaitLoad and returns with the text unchanged.
    /// </summary>
    public void UpdateText()
    {
        if (SimpleLocalization.Instance.IsLoad)
        {
            textComponent.text = SimpleLocalization.Instance.Language == SystemLanguage.Arabic ? ArabicFixer.Fix((func == null ? SimpleLocalization.Instance.GetText(key) : func(SimpleLocalization.Instance.GetText(key)))) : (func == null ? SimpleLocalization.Instance.GetText(key) : func(SimpleLocalization.Instance.GetText(key)));

        }
        else
        {
            if (!waitUpdate)
            {


                waitUpdate = true;
                StartCoroutine(WaitLoad());
            }
        }
    }
    /// <summary>
    /// Polls once per frame until loading finishes, then reads the language and text as they stand
    /// at that point.
    /// </summary>
    IEnumerator WaitLoad()
    {
        while (!SimpleLocalization.Instance.IsLoad)
        {
            yield return null;
        }
        var text = (func == null ? SimpleLocalization.Instance.GetText(key) : func(SimpleLocalization.Instance.GetText(key)));
        textComponent.text = SimpleLocalization.Instance.Language == SystemLanguage.Arabic ? ArabicFixer.Fix(text) : text;
        // Cleared only after the text is set, so a later UpdateText can start a new wait if
        // needed.
        waitUpdate = false;
    }

}
