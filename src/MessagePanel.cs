/*
 * Shows either a modal message with an optional close button or a toast. Each shares the panel and
 * hides the other's background. Update hides the whole panel once a toast has been visible longer
 * than toastTime, which defaults to three seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessagePanel : MonoBehaviour {

    public GameObject bg;
    public Text text;
    public GameObject closeButton;
    public GameObject toastbg;
    public Text toastText;
    float timeCount=0;
    public float toastTime=3;
    public void Show(string str, bool showCloseButton)
    {
        gameObject.SetActive(true);

        text.text = str;
        closeButton.SetActive(showCloseButton);
        toastbg.SetActive(false);
        bg.SetActive(true);
    }

    public void ShowToast(string str,float keepTime=3)
    {
        gameObject.SetActive(true);
        toastbg.SetActive(true);

        toastText.text = str;
        bg.SetActive(false);


        timeCount = 0;
        toastTime = keepTime;
    }

    void Update()
    {
        // Only a toast times out; a plain message stays open.
        if (toastbg.activeSelf)
        {
            timeCount += Time.deltaTime;
            if (timeCount > toastTime)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
