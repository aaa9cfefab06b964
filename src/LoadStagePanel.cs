/*
 * Loading overlay with a localised label and percentage, optional random tips, and a quit button
 * that appears after five seconds. Show resets all of these and activates the panel. The quit
 * button reports a Back event tagged with the loading stage id, while CancelLoad asks Facade to
 * stop the load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadStagePanel : MonoBehaviour
{
    #region unity editor

    [SerializeField]
    private Text loadingText;

    [SerializeField]
    private GameObject quitButton;

    [SerializeField]
    private GameObject tipsLabel;

    private float timeCount4CancelLoadButton;

    [SerializeField]
    private RectTransform[] tips;

    #endregion unity editor

    private int cahceProgress;

    private string cahcetext;

    /// <summary>
    /// Positions for the two tips ShowTips shows, indexed by how many have been placed so far.
    /// </summary>
    private Vector2[] tipsPosition = {
        new Vector2(0,328),
        new Vector2(0,-37)

    };

    public void Show()
    {
        tipsLabel.SetActive(false);
        cahceProgress = 0;
        cahcetext = SimpleLocalization.Instance.GetTextFixArabic("Loading...");

        loadingText.text = cahcetext;

        quitButton.SetActive(false);
        timeCount4CancelLoadButton = 0;
        foreach (var tip in tips)
        {
            tip.gameObject.SetActive(false);
        }
        gameObject.SetActive(true);
    }

    public void ShowTips()
    {
        int times = 0;
        // Picks random indexes until two inactive tips are shown, so at least two tips must be
        // inactive when this is called.
        while (times != 2)
        {
            int curtip= UnityEngine.Random.Range(0, tips.Length);
            if (!tips[curtip].gameObject.activeSelf)
            {
                tips[curtip].gameObject.SetActive(true);
                tips[curtip].localPosition = tipsPosition[times];
                times += 1;
            }
           
        }
        tipsLabel.SetActive(true);
    }
    public void HideQuitButton()
    {
        quitButton.SetActive(false);
    }

	public void OnClickQuitButton()
	{
        string str = PushEventButton.PushEventType.Back.ToString();
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("p","load_"+Facade.Instance.loadingStageID.ToString());
        PushEventButton.PushEvent(str, dic);
    }

    

	public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void ShowQuitButton()
    {
        quitButton.SetActive(true);
    }

    public void CancelLoad()
    {
        Facade.Instance.CancelLoad();
    }

    private void Update()
    {
        timeCount4CancelLoadButton += Time.deltaTime;
        // The timer restarts in Show, so the button appears on the first frame after more than
        // five seconds have passed, for example at 5.02 s.
        if (!quitButton.activeSelf && timeCount4CancelLoadButton > 5) ShowQuitButton();
    }

    public void UpdateLoadingProgressText(int progress)
    {
        if (progress != cahceProgress)
        {
            // Progress 40 gives the label "Loading... 40%". Building from the cached base text
            // keeps suffixes from stacking. Because the cache starts at 0, a 0% report leaves the
            // label unchanged.
            loadingText.text = cahcetext + " " + progress.ToString() + "%";
            cahceProgress = progress;
        }
    }
}
