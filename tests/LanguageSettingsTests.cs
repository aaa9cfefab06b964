/*
 * Drives the settings panel through GameHost text commands to check language choice, how the
 * localized texts change, and whether the choice survives a relaunch, plus the sound, music and
 * vibration switches and the terms and privacy links. OpenSettings and RestartAndOpenSettings
 * bring the game to the settings tab after a second launch or a relaunch. ChooseLanguage opens the
 * language list, clicks one entry and waits a second. AddLocalizedText builds a Text driven by a
 * chosen key under the panel. Every test first calls a launch helper, because each object path
 * passed to GameHost belongs to the open settings panel.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LanguageSettingsTests
{
    /// <summary>
    /// The folder sits under a per-version directory, so a French.xml written by a different app
    /// version is at another path and does not count in the existence checks.
    /// </summary>
    static string LocalizationFolder => Path.Combine(Application.persistentDataPath, "v" + Application.version, "Localization");

    static void OpenSettings()
    {
        TestGame.SecondLaunch();
        GameHost.Execute("click SettingsTab");
    }

    static void RestartAndOpenSettings()
    {
        TestGame.Relaunch();
        GameHost.Execute("click SettingsTab");
    }

    static void ChooseLanguage(string name)
    {
        GameHost.Execute("click Bg/Chooses/Language");
        GameHost.Execute("click Bg/Language/View/" + name + "/Button");
        // The one-second wait is the time the tests allow for the new language to reach every Text
        // before they read it.
        GameHost.Execute("wait 1");
    }

    // every active Text that a localization component fills, with what it shows
    static (Text text, string shown)[] LocalizedTexts() =>
        UnityEngine.Object.FindObjectsOfType<LocalizationComponent>()
            .Select(c => c.GetComponent<Text>()).Where(t => t != null && t.text != string.Empty)
            .Select(t => (t, t.text)).ToArray();

    /// <summary>
    /// Label on the language entry that names the language now in use.
    /// </summary>
    static Text NowLanguage => GameObject.Find("Bg/Chooses/Language/NowLanguage").GetComponent<Text>();

    /// <summary>A Text on the settings panel whose LocalizationText shows the key.</summary>
    static LocalizationText AddLocalizedText(string key)
    {
        var go = new GameObject(key);
        // The parent is looked up by path, so this helper only works once the settings panel is
        // open.
        go.transform.SetParent(GameObject.Find("Bg/Chooses").transform);
        go.AddComponent<Text>();
        var text = go.AddComponent<LocalizationText>();
        // The key is set after the component is added, so callers wait (or change language) before
        // reading the text, to let the component run with this key.
        text.key = key;
        return text;
    }

    [Fact]
    public void ChoosingFrenchCopiesItsXmlChangesEveryLocalizedTextAndIsKeptAfterARestart()
    {
        OpenSettings();
        // A snapshot of every localized text and its English string; the later Assert.All requires
        // each one to differ after the change, so any text still showing English in French fails
        // the test.
        var english = LocalizedTexts();
        Assert.NotEmpty(english);
        // Precondition: the French xml is not yet in the versioned folder, so its presence
        // afterwards shows that choosing the language wrote it there.
        Assert.False(File.Exists(Path.Combine(LocalizationFolder, "French.xml")));

        ChooseLanguage("French");

        Assert.True(File.Exists(Path.Combine(LocalizationFolder, "French.xml")));
        Assert.All(english, e => Assert.NotEqual(e.shown, e.text.text));
        Assert.Equal("Français", NowLanguage.text);
        Assert.Equal("Sauvegarder les données", GameObject.Find("Bg/Chooses/Backup/Text").GetComponent<Text>().text);

        RestartAndOpenSettings();
        // After the relaunch, the choice is read back both from the localization singleton and
        // from the label, so both the stored value and the UI are checked.
        Assert.Equal(SystemLanguage.French, SimpleLocalization.Instance.Language);
        Assert.Equal("Français", NowLanguage.text);
    }

    [Fact]
    public void ArabicTextComesOutShapedAndRightToLeft()
    {
        OpenSettings();

        ChooseLanguage("Arabic");

        // The expected strings are built by running the raw localized strings through
        // ArabicFixer.Fix, so the test checks that shaping is applied to what is shown without
        // hard-coding shaped text.
        Assert.Equal(ArabicSupport.ArabicFixer.Fix(SimpleLocalization.Instance.GetText("Arabic")), NowLanguage.text);
        Assert.Equal(ArabicSupport.ArabicFixer.Fix(SimpleLocalization.Instance.GetText("backup_data")), GameObject.Find("Bg/Chooses/Backup/Text").GetComponent<Text>().text);
    }

    [Fact]
    public void MixedTextKeepsItsLatinWordsAndDoubleSpaces()
    {
        // With false as the second argument, the nine-character "Play  now" must come back as ten
        // characters: both inner spaces kept and one trailing space added.
        Assert.Equal("Play  now ", ArabicSupport.ArabicFixer.Fix("Play  now", false));
    }

    [Fact]
    public void TheVipOfferShowsTheStorePriceInEnglishFrenchAndArabic()
    {
        OpenSettings();
        // Each round checks that the VIP price text contains the given string for that language.
        // The close click at the top of a round dismisses the VIP panel left open by the round
        // before; on the first round none is open yet.
        foreach (var (language, price) in new[] { ("English", "$7.99 per week."), ("French", "$7.99 par semaine."), ("Arabic", "\u0667.\u0669\u0669$") })
        {
            GameHost.Execute("click pfb_VIPPanelRoot(Clone)/CloseButton");
            GameHost.Execute("click SettingsTab");
            ChooseLanguage(language);
            GameHost.Execute("click StoreTab");
            GameHost.Execute("click pfb_StorePanelRoot(Clone)/ToVIP");
            Assert.Contains(price, GameObject.Find("pfb_VIPPanelRoot(Clone)/price").GetComponent<Text>().text);
        }
    }

    [Fact]
    public void TheTermsAndPrivacyEntriesOpenTheirPages()
    {
        OpenSettings();
        string log = TestGame.Logged(() =>
        {
            GameHost.Execute("click Bg/Terms");
            GameHost.Execute("click Bg/Privacy");
        });
        // Both lines must appear together and in this order, so Terms has to open its page before
        // Privacy does.
        Assert.Contains("OpenURL: https://docs.example/TOS.html\nOpenURL: https://docs.example/PP.html\n", log);
    }

    [Fact]
    public void ATextWhoseKeyIsMissingShowsError()
    {
        OpenSettings();
        var text = AddLocalizedText("no such key");

        // The short wait lets the new component run with its key before the text is read.
        GameHost.Execute("wait 0.1");

        Assert.Equal("[ERROR]", text.GetComponent<Text>().text);
    }

    [Fact]
    public void ASlightlyWiderTranslationShrinksItsOverrideFontSizeToTheSameWidth()
    {
        OpenSettings();
        var text = AddLocalizedText("Comet");                                  // "Comète": 6 letters for 5
        // The expected size of 33 in French comes from 40 scaled by 5/6, five letters of "Comet"
        // over six of "Comète": 33.3, rounded down to 33.
        text.overrideFontSize.Add(new LocalizationText.FontSizeMatch { language = SystemLanguage.French, fontSize = 40 });

        ChooseLanguage("French");

        Text shown = text.GetComponent<Text>();
        Assert.Equal(("Comète", 33), (shown.text, shown.fontSize));
    }

    [Fact]
    public void SoundMusicAndVibrationSwitchesTakeEffectAndAreKeptAfterARestart()
    {
        OpenSettings();
        // Starting state: background music is playing, so the mute asserted later comes from the
        // click.
        Assert.False(Facade.Instance.backgroundAudioSource.mute);

        // Each click turns one toggle from on to off: afterwards sound effects are off, the
        // background source is muted and vibration is disabled.
        GameHost.Execute("click Bg/Chooses/Sound");
        GameHost.Execute("click Bg/Chooses/Music");
        GameHost.Execute("click Bg/Chooses/Vibrate");

        Assert.False(Facade.Instance.SoundEffect);
        Assert.True(Facade.Instance.backgroundAudioSource.mute);
        Assert.False(Vibration.enabled());

        // After the relaunch, both the effect (the mute) and each toggle's isOn must have been
        // restored from storage.
        RestartAndOpenSettings();
        Assert.True(Facade.Instance.backgroundAudioSource.mute);
        Assert.False(GameObject.Find("Bg/Chooses/Sound").GetComponent<Toggle>().isOn);
        Assert.False(GameObject.Find("Bg/Chooses/Music").GetComponent<Toggle>().isOn);
        Assert.False(GameObject.Find("Bg/Chooses/Vibrate").GetComponent<Toggle>().isOn);
    }
}
