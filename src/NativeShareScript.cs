/*
 * Shares a preset text with an app link appended, through the platform share call on Facade. Any
 * separator before the link must already be part of shareText.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class NativeShareScript : MonoBehaviour
{
    bool isFocus = false;

    public string shareText;

    public string p;

    void Start()
    {

    }

    public void ShareBtnPress()
    {
        var appUrl = "https://share.example/app";
        string gameName = "Dot n Beat";

        Facade.Instance.DoNativeShare(gameName, shareText + appUrl);
        Debug.Log("Share Finish");
    }



    void OnApplicationFocus(bool focus)
    {
        isFocus = focus;

    }
}
