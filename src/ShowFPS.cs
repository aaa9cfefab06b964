/*
 * Shows a frame-rate readout and can log it to a file. Update counts frames, and once more than
 * f_UpdateInterval seconds of real time have passed it turns the count into frames per second,
 * which OnGUI draws on each GUI pass. Between the StartRecordFPS and EndRecordFPS events, each new
 * reading is also appended to sb, and EndRecord writes the collected readings out.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class ShowFPS : MonoBehaviour
{
    private float f_LastInterval;

    private int i_Frames = 0;

    private float f_Fps;

    public float f_UpdateInterval = 0.5F;

    public bool record = false;

    private StringBuilder sb = new StringBuilder();
    GUIStyle fontStyle;

    void Start()
    {
        sb.Capacity = 10000;
        // DontDestroyOnLoad keeps this object, and so its event registrations, across scene loads
        // until OnDestroy removes them.
        DontDestroyOnLoad(gameObject);
        // Real time since startup is used, so the rate ignores Time.timeScale.
        f_LastInterval = Time.realtimeSinceStartup;
        i_Frames = 0;
        fontStyle = new GUIStyle();
        fontStyle.alignment = TextAnchor.MiddleRight;
        fontStyle.fontSize = 50;
        fontStyle.normal.textColor = Color.white;
        EventHandler.RegisterEvent("StartRecordFPS", StartRecord);
        EventHandler.RegisterEvent("EndRecordFPS", EndRecord);
    }

    void OnDestroy()
    {
        EventHandler.UnregisterEvent("StartRecordFPS", StartRecord);
        EventHandler.UnregisterEvent("EndRecordFPS", EndRecord);
    }

    string fpsStr = null;

    private void OnGUI()
    {
        GUILayout.Label(fpsStr, fontStyle);
    }

    void Update()
    {
        ++i_Frames;

        if (Time.realtimeSinceStartup > f_LastInterval + f_UpdateInterval)
        {
            // For example, 31 frames over 0.52 s gives 59.615..., which is shown as "59.62".
            f_Fps = i_Frames / (Time.realtimeSinceStartup - f_LastInterval);
            i_Frames = 0;
            f_LastInterval = Time.realtimeSinceStartup;
            fpsStr = f_Fps.ToString(@"f2");

            if (record)
                sb.Append(fpsStr).Append('\n');
        }
    }

    void StartRecord() {
        record = true;
        sb.Clear();
    }

    void EndRecord() {
        record = false;

        if (!Directory.Exists(Application.persistentDataPath + "/Fps"))
            Directory.CreateDirectory(Application.persistentDataPath + "/Fps");
        // Each recording gets its own file under Fps, named by local time down to the second.
        var path = Application.persistentDataPath + "/Fps/" + DateTime.Now.ToString("yyyy_MM_dd-HH_mm_ss") + ".txt";

        Debug.Log(path);
        File.WriteAllText(path, sb.ToString());

        sb.Clear();
    }
}
