/*
 * Loads localized strings from per-language XML files and serves text, fonts and sprites for the
 * current language. A single instance is created lazily from a Resources prefab, kept across
 * scenes, and set up with setupLanguage. Changing the language reads "<Language>.xml" from a
 * writable folder. If the file is not there yet, a coroutine copies it from StreamingAssets and
 * calls SetLanguage again, and listeners are told only once the text is in memory. Lookups for a
 * language that was never loaded fall back to k_defaultLanguage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

using UnityEngine.UI;
using System.Collections;

using ArabicSupport;


/// <summary>
/// 静态类便于调用的语言代码
/// 
/// 使用方法：
/// (1) 获取语言
/// SimpleLocalization.Instance.GetText("test")
/// 
/// (2)修改语言
/// SimpleLocalization.Instance.SetLanguage(SystemLanguage.Chinese);
/// 
/// (3)语言改变 - 订阅
/// SimpleLocalization.Instance.AddListener(AudioLanguageChangeListener)
/// SimpleLocalization.RemoveListener(AudioLanguageChangeListener)
/// </summary>
public class SimpleLocalization : MonoBehaviour
{
    /// <summary>
    /// Pairs one font with the language it serves.
    /// </summary>
    [Serializable]
    public class FontInfo
    {
        public  Font  font;
        public  SystemLanguage Language;
    }

    /// <summary>
    /// One channel is a set of per-language fonts, selected by its index in fontChannelList.
    /// </summary>
    [Serializable]
    public class FontChannel
    {
        public  List<FontInfo>  fontInfoList;
    }

    /// <summary>
    /// 启动时使用的语言
    /// </summary>
    public static SystemLanguage setupLanguage = SystemLanguage.English;

    public List<FontChannel> fontChannelList;
    /// <summary>
    /// Created only through the Instance getter; RemoveListener reads it directly so that removing
    /// a listener never creates the object.
    /// </summary>
    private static SimpleLocalization m_instance;

    /// <summary>
    /// False while a language file is being fetched, and true once SetLanguage has loaded it.
    /// </summary>
    private bool m_isLoad;
    /// <summary>
    /// Parsed text per language, keyed by the string keys in the XML; once a language is added it
    /// is never re-read from disk.
    /// </summary>
    private Dictionary<SystemLanguage, Dictionary<string, string>> m_textDict;
    private Action<SystemLanguage> m_languageListener;
    private LocalizationSprite localizationSprite = new LocalizationSprite();
    private SystemLanguage m_language = SystemLanguage.English;
    /// <summary>
    /// The fallback for text lookups, font lookups and failed downloads.
    /// </summary>
    public SystemLanguage k_defaultLanguage = SystemLanguage.English;
    /// <summary>
    /// Folder holding the language files, ending in a slash so the name can be appended, as in
    /// fullPath + "French.xml"; it stays empty on platforms other than the editor, Android and iOS.
    /// </summary>
    string fullPath = string.Empty;

    /// <summary>
    /// 实例化对象，获取实例
    /// </summary>
    /// <value>The instance.</value>
    public static SimpleLocalization Instance
    {
        get
        {
            if (m_instance == null)
            {
                // Instantiating the prefab and marking it DontDestroyOnLoad keeps one object alive
                // across scene loads.
                m_instance = Instantiate(Resources.Load<GameObject>("SimpleLocalization")).GetComponent<SimpleLocalization>();
                DontDestroyOnLoad(m_instance.gameObject);
                // Setup runs after the object exists because it may start a coroutine on it.
                m_instance.Setup();
            }

            return m_instance;
        }
    }

    /// <summary>
    /// 语言包加载完成
    /// </summary>
    /// <value><c>true</c> if this instance is load; otherwise, <c>false</c>.</value>
    public bool IsLoad
    {
        get
        {
            return m_isLoad;
        }
    }

    /// <summary>
    /// 当前使用的语言
    /// </summary>
    /// <value>The language.</value>
    public SystemLanguage Language
    {
        get
        {
            return m_language;
        }
    }

    /// <summary>
    /// 订阅语言改变的监听
    /// </summary>
    /// <param name="listener">Listener.</param>
    public void AddListener(Action<SystemLanguage> listener)
    {
        m_languageListener += listener;
    }

    /// <summary>
    /// 移除语言改变的监听
    /// </summary>
    /// <param name="listener">Listener.</param>
    public static void RemoveListener(Action<SystemLanguage> listener)
    {
        if (m_instance != null)
            m_instance.m_languageListener -= listener;
    }

    public Font GetFont(int channel)
    {
        return GetFont(m_language, channel);
    }
    
    public Font GetFont(SystemLanguage language, int channel)
    {
        var tempLanguage = language;
        // The font is picked by whether the language's text is loaded: if it is not, the default
        // language's font is used.
        if (!m_textDict.ContainsKey(tempLanguage))
        {
            tempLanguage = k_defaultLanguage;
        }

        // Returns null when the channel index is past the list or no font in that channel matches
        // the language.
        if (channel < fontChannelList.Count)
        {
            var fontChannel = fontChannelList[channel];
            foreach (var fontInfo in fontChannel.fontInfoList)
            {
                if (fontInfo.Language == tempLanguage)
                {
                    return fontInfo.font;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// 重置语言
    /// </summary>
    [ContextMenu("ResetLanguage")]
    public void ResetLanguage()
    {
        SetLanguage(k_defaultLanguage);
    }

    #region language
    /// <summary>
    /// 设置语言
    /// </summary>
    /// <param name="language">Language.</param>
    public void SetLanguage(SystemLanguage language)
    {
        Debug.LogWarning("[Localization] change language to " + language.ToString());

        m_language = language;

        // Language already returns the new value here, so this checks the file for the requested
        // language.
        if (!File.Exists(fullPath + Language.ToString() + ".xml"))
        {
            m_isLoad = false;
            if (onLanguageChangeStart != null)
                onLanguageChangeStart(language);
            // Only the start listeners fire now; the change listeners and finish listeners fire
            // when the coroutine's later SetLanguage call finds the file.
            StartCoroutine(LoadText(language));
        }
        else
        {
            // Reads from disk only the first time; later switches back to this language reuse the
            // cached dictionary.
            LoadLanguage(language);

            if (m_languageListener != null)
                m_languageListener(m_language);

            m_isLoad = true;
            if (onLanguageChangeFinish != null)
                onLanguageChangeFinish(language);
            Debug.Log("[Localization] language change finished");
        }
    }

    /// <summary>
    /// 把语言加载到内存中
    /// </summary>
    /// <param name="language"></param>
    public void LoadLanguage(SystemLanguage language)
    {
        Dictionary<string, string> onedict = null;

        // A language already in the cache is skipped, so edits to its file on disk are not picked
        // up during this run.
        if (!m_textDict.TryGetValue(language, out onedict))
        {
            //写入内存中
            onedict = new Dictionary<string, string>();
            XmlDocument xmldoc = new XmlDocument();
            // With no resolver set, external resources that the XML refers to are not fetched.
            xmldoc.XmlResolver = null;
            xmldoc.Load(fullPath + language.ToString() + ".xml");
            // The dictionary is registered before parsing and filled in place by the loop below.
            m_textDict.Add(language, onedict);

            // Walks the siblings under the first child of the document's first node, taking each
            // one's name attribute as the key and its inner text as the value.
            XmlNode xmlnode = xmldoc.FirstChild.FirstChild;
            while (xmlnode != null)
            {
                string key = (xmlnode as XmlElement).GetAttribute("name");
                string text = xmlnode.InnerText;
                // Dictionary.Add throws on a repeated name attribute, which stops the parse
                // partway.
                onedict.Add(key, text);

                xmlnode = xmlnode.NextSibling;
            }

            Debug.Log("load language xml finish");
        }
    }

    /// <summary>
    /// Raised when a language file has to be fetched first, and raised on every completed
    /// SetLanguage, respectively.
    /// </summary>
    Action<SystemLanguage> onLanguageChangeStart;
    Action<SystemLanguage> onLanguageChangeFinish;
    public void AddLanguageChangeStartListener(System.Action<SystemLanguage> action)
    {
        onLanguageChangeStart += action;
    }

    public void AddLanguageChangeFinishListerer(System.Action<SystemLanguage> action)
    {
        onLanguageChangeFinish += action;
    }

    public Sprite GetSpriteByName(string spriteName)
    {
        return localizationSprite.GetSpriteByName(Language, spriteName);
    }

    /// <summary>
    /// 获取文字
    /// </summary>
    /// <returns>The text.</returns>
    /// <param name="key">Key.</param>
    public string GetText(string key)
    {
        return GetText(key, m_language);
    }

    /// <summary>
    /// 如果是阿拉伯语，就用ArabicSupport转义一下，其他语种调用还是走以前的GetText
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public string GetTextFixArabic(string key)
    {
        // Only the Arabic result goes through ArabicFixer; a missing key returns the "[ERROR]"
        // marker, which is then passed to the fixer.
        if(Language == SystemLanguage.Arabic)
        {
            return ArabicFixer.Fix(GetText(key, m_language));
        }
        else
        {
            return GetText(key, m_language);
        }
    }

    /// <summary>
    /// 获取文字
    /// </summary>
    /// <returns>The text.</returns>
    /// <param name="key">Key.</param>
    /// <param name="language">Language.</param>
    public string GetText(string key, SystemLanguage language)
    {
        Dictionary<string, string> onedict = null;

        // A language that was never loaded falls back to the default language's dictionary. For
        // example, asking for French when only English is loaded returns the English text.
        if (m_textDict.TryGetValue(language, out onedict) || m_textDict.TryGetValue(k_defaultLanguage, out onedict))
        {
            string text = string.Empty;

            if (!onedict.TryGetValue(key, out text))
            {
                Debug.Log("[Localization]now language:"+language.ToString()+", no key:"+key);
                // A missing key yields the literal "[ERROR]" marker instead of null, so callers
                // can display the result without a null check.
                return "[ERROR]";
            }
            else
            {
                return text;
            }
        }

        // Reached only when neither the requested language nor the default language has been
        // loaded.
        if (!m_textDict.TryGetValue(language, out onedict))
        {
            Debug.Log("这个语言可能没被载入");
        }

        Debug.Log("[Localization]now language" + language.ToString() + ", no key:" + key);
        return "[ERROR]";
    }
    #endregion

    #region private method
    private void Setup()
    {
        if (Application.isEditor)
        {
            // In the editor, files come from a LocalAssets folder next to the project, separated
            // by application version.
            fullPath = Application.dataPath + "/../LocalAssets/_assets/v" + Application.version + "/Localization/";
        }
        else if(Application.platform == RuntimePlatform.Android
            || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On devices, the versioned folder sits under persistentDataPath, so each app version
            // starts from its own copies of the files.
            fullPath = Application.persistentDataPath + "/v"+ Application.version + "/Localization/";
        }

        Debug.Log("[Localization] readPath" + fullPath);
        // An empty fullPath is the working directory, which exists and cannot be created.
        if (fullPath != string.Empty && !Directory.Exists(fullPath))
            Directory.CreateDirectory(fullPath);

        // The dictionary must exist before SetLanguage, since LoadLanguage and GetFont read it;
        // setupLanguage must therefore be set before Instance is first accessed.
        m_textDict = new Dictionary<SystemLanguage, Dictionary<string, string>>();
        SetLanguage(setupLanguage);
    }

    private IEnumerator LoadText(SystemLanguage language)
    {
        // StreamingAssets is read through WWW because on Android that folder sits inside the
        // package and File cannot read it.
        string downPath = Application.streamingAssetsPath + "/Localization/" + language.ToString() + ".xml";
        Debug.Log("start load path:"+downPath);

        WWW www = new WWW(downPath);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            // Writes the downloaded text as UTF-8 into fullPath, so the recursive SetLanguage call
            // finds it and loads it from disk.
            File.WriteAllBytes(fullPath  + language.ToString() + ".xml", System.Text.Encoding.UTF8.GetBytes(www.text));
            SetLanguage(language);
        }
        else
        {
            Debug.LogWarning("[Localization]load failed :" + www.error);
            // On a download error, SetLanguage is called with the default language instead.
            SetLanguage(k_defaultLanguage);
        }
    }
    #endregion
}
