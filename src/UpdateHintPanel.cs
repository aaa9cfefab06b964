/*
 * Shows an update notice that survives scene loads, with its title and body taken from one
 * '|'-separated message, and opens the game's Play Store page.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateHintPanel : MonoBehaviour {

    public Text labelText;
    public Text contentText;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void Show(string msg)
    {
        // An empty message keeps the previous texts and only shows the panel.
        if (msg != string.Empty)
        {
            string[] parts = msg.Split('|');
            labelText.text = parts[0];
            contentText.text = parts[1];
        }

        gameObject.SetActive(true);
    }

    public void ToPlayStore()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.rhythmgame");
    }
}
