using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The settings panel (pfb_SettingPanel): the sound, music and vibration switches, kept in
/// PlayerData; the name of the current language and the language list; the cloud backup and
/// restore buttons, which GameDataUpdatePanel answers. LanguagesPanel (Bg/Language) holds in its
/// first child one row per language, each row's first child carrying a LanguageChangeButton;
/// Facade.ChangeLanguage closes it and writes NowLanguage after a choice.
/// </summary>
public class SettingManager : MonoBehaviour
{
    public GameObject LanguagesPanel;
    public Text NowLanguage;

    public Toggle soundToggle;
    public Toggle musicToggle;
    public Toggle vibrateToggle;

    public Button languageButton;
    public Button backupButton;
    public Button restoreButton;

    private void Start()
    {
        string language = SimpleLocalization.Instance.Language.ToString();
        NowLanguage.GetComponent<LocalizationText>().key = language;
        NowLanguage.text = SimpleLocalization.Instance.GetTextFixArabic(language);

        // The switches show the saved values before the listeners are added, so this saves nothing.
        soundToggle.isOn = Facade.Instance.SoundEffect;
        musicToggle.isOn = Facade.Instance.BGM;
        vibrateToggle.isOn = Facade.Instance.playerData.Vibrate == 1;
        soundToggle.onValueChanged.AddListener(OnSoundChange);
        musicToggle.onValueChanged.AddListener(OnMusicChange);
        vibrateToggle.onValueChanged.AddListener(OnVibrateChange);

        languageButton.onClick.AddListener(OpenLanguagesPanel);
        backupButton.onClick.AddListener(() => EventHandler.ExecuteEvent("BtnBackupGameData"));
        restoreButton.onClick.AddListener(() => EventHandler.ExecuteEvent("BtnRestoreGameData"));
    }

    private void OnSoundChange(bool isOn)
    {
        Facade.Instance.SoundEffect = isOn;
    }

    private void OnMusicChange(bool isOn)
    {
        Facade.Instance.BGM = isOn;
        // Not muting applies the BGM switch to the menu music at once.
        Facade.Instance.BGMMute = false;
    }

    private void OnVibrateChange(bool isOn)
    {
        Facade.Instance.playerData.Vibrate = isOn ? 1 : 0;
    }

    /// <summary>
    /// The list takes the place of the first panel under the same parent (Bg/Chooses), as the
    /// settings info pages do (InformationManager).
    /// </summary>
    private void OpenLanguagesPanel()
    {
        LanguagesPanel.transform.parent.GetChild(0).gameObject.SetActive(false);
        LanguagesPanel.SetActive(true);
    }
}
