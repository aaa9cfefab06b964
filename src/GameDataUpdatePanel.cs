/*
 * Runs backup and restore of player data when the "BtnBackupGameData" and "BtnRestoreGameData"
 * events fire. Each request records which kind it is, shows a loading panel built at start, and
 * fires the "SaveGame" or "LoadSave" event with a callback. The callback hides the panel and shows
 * either a localized success message naming the action or a connection-failure message. The
 * loading panel persists across scenes and is destroyed together with this component.
 */
using UnityEngine;

public class GameDataUpdatePanel : MonoBehaviour
{
    public GameObject loadingPanel;

    public enum EventType
    {
        Backup,
        Restore,
    }

    /// <summary>
    /// Open sets this before each request, so the wording in the callback matches the action in
    /// progress.
    /// </summary>
    EventType eventType;

    private void SaveCallback(bool success)
    {
        Close();
        string text = eventType == EventType.Restore ? "restore_data" : "backup_data";
        text = SimpleLocalization.Instance.GetText(text);
        // On success the message reads as the localized action name, then " :", then the localized
        // "success" text; on failure only the connection message is shown, without the action
        // name.
        text = success ? text + " :" + SimpleLocalization.Instance.GetText("success") : SimpleLocalization.Instance.GetTextFixArabic("Net-connection\u00A0failed,\u00A0please\u00A0try\u00A0later.");
        Facade.Instance.ShowMessagePanel(text);
    }

    private void RestoreCallback(bool success)
    {
        Close();
        string text = eventType == EventType.Restore ? "restore_data" : "backup_data";
        text = SimpleLocalization.Instance.GetText(text);
        text = success ? text + " :" + SimpleLocalization.Instance.GetText("success") : SimpleLocalization.Instance.GetTextFixArabic("Net-connection\u00A0failed,\u00A0please\u00A0try\u00A0later.");
        Facade.Instance.ShowMessagePanel(text);
    }

    private void Open(EventType eventType)
    {
        this.eventType = eventType;
        loadingPanel.SetActive(true);
    }

    private void Close()
    {
        loadingPanel.SetActive(false);
    }

    private void BtnBackupGameData()
    {
        Open(EventType.Backup);
        // The backup payload is whatever the player data's GenerateUpload returns at the moment of
        // the click.
        EventHandler.ExecuteEvent<string, bool, System.Action<bool>>("SaveGame", Facade.Instance.playerData.GenerateUpload(), false, SaveCallback);
    }

    private void BtnRestoreGameData()
    {
        Open(EventType.Restore);
        EventHandler.ExecuteEvent<System.Action<bool>>("LoadSave", RestoreCallback);
    }

    // Use this for initialization
    void Start()
    {
        EventHandler.RegisterEvent("BtnBackupGameData", BtnBackupGameData);
        EventHandler.RegisterEvent("BtnRestoreGameData", BtnRestoreGameData);
        // Built once per component and kept across scene loads, so one panel serves every backup
        // and restore request.
        loadingPanel = Instantiate(Resources.Load<GameObject>("pfb_HandleGameDataProgressPanel"));
        DontDestroyOnLoad(loadingPanel);
    }

    private void OnDestroy()
    {
        EventHandler.UnregisterEvent("BtnBackupGameData", BtnBackupGameData);
        EventHandler.UnregisterEvent("BtnRestoreGameData", BtnRestoreGameData);
        Destroy(loadingPanel);
    }
}
