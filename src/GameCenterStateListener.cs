/*
 * Persistent listener that receives save-state strings through the "OnSaveDataStateUpdate" event
 * and writes the newest one into a Text during the next Update; at start it also sends itself out
 * through the "PostData2GameCenterListener" event.
 */
using UnityEngine;
using UnityEngine.UI;
public class GameCenterStateListener : MonoBehaviour
{
    public Text textSaveState;
    bool update = false;
    string saveLog = string.Empty;
    // Use this for initialization
    void Start()
    {
        DontDestroyOnLoad(gameObject);
        EventHandler.RegisterEvent<string>("OnSaveDataStateUpdate", UpdateSaveLog);
        EventHandler.ExecuteEvent("PostData2GameCenterListener", this);
    }

    public void UpdateSaveLog(string str)
    {
        // The flag moves the UI write into Update, so if several strings arrive within one frame,
        // only the last one is shown.
        update = true;
        saveLog = str;
    }

    // Update is called once per frame
    void Update()
    {
        if (update)
        {
            textSaveState.text = saveLog;
            update = false;
        }
    }
}
