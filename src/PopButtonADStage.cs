/*
 * Popup for a locked stage that shows its name, author and art, one unlock button chosen by the
 * stage's unlock type, and a play/pause preview of its music. The preview clip comes from the
 * Facade cache when present; otherwise a load task is requested through an event. Load progress,
 * success and failure events are filtered by stage id. They feed the loading spinner drawn in
 * Update and start playback if preview is still wanted.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopButtonADStage : MonoBehaviour {

    public Text nameText;
    public Text authorText;
    public Image musicImage;
    public Image loadingImage;
    public Canvas loadingCanvas;
    public Button unlockStageByAD;
    public Button unlockStageByDiamond;
    public Text diamondPriceText;
    public Button tryListenBtn;
    /// <summary>
    /// Static, so it is shared by every instance: Init overwrites it, and all click handlers and
    /// load-event filters read it, so each popup acts on the most recently initialized stage.
    /// </summary>
    public static int stageID;
    public Image playStateImage;
    public bool playing;
    public bool loading;
    public AudioSource audioSource;
    /// <summary>
    /// Last reported load progress for the current stage; Update shows 1 minus this, so progress
    /// 0.25 gives a spinner fill of 0.75.
    /// </summary>
    float loadProgress;

    // Use this for initialization
    void Start () {

        // Raises ShowRewardAD with the placement name, the button id and the stage id as a string,
        // then sends an analytics event with user info, stage id and type "ad".
        unlockStageByAD.onClick.AddListener(()=> {
            EventHandler.ExecuteEvent<string,PushEventButton.AdButton,string >("ShowRewardAD", "unlock_stage_207", PushEventButton.AdButton.AD_207Unlock, stageID.ToString());
            PushEventButton.PushEventType eventType = PushEventButton.PushEventType.Click_207Unlock;
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("u", Facade.Instance.GetUserInfo);
            data.Add("sid",stageID.ToString());
            data.Add("t", "ad");
            PushEventButton.PushEvent(eventType.ToString(), data);

        });

        unlockStageByDiamond.onClick.AddListener(() =>
        {
            // The diamond path sends the same Click_207Unlock event type as the AD path; only the
            // "t" value of "diamond" tells them apart.
            Facade.Instance.OnGameStageTryUnlcokDiamondStage(stageID);
            PushEventButton.PushEventType eventType = PushEventButton.PushEventType.Click_207Unlock;
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("u", Facade.Instance.GetUserInfo);
            data.Add("sid", stageID.ToString());
            data.Add("t", "diamond");
            PushEventButton.PushEvent(eventType.ToString(), data);
        });

        tryListenBtn.onClick.AddListener(()=> {
            ChangePlayState(!playing);
        });

    }
        
    /// <summary>
    /// Stops any running preview and hides both unlock buttons, then shows only the one matching
    /// the unlock type; any other type leaves both hidden.
    /// </summary>
    public void Init(int stageID,string stageName,string author,Sprite image,Stage.UnlockType type)
    {
        nameText.text = stageName;
        authorText.text = author;
        musicImage.sprite = image;
        PopButtonADStage.stageID = stageID;
        ChangePlayState(false);
        unlockStageByAD.gameObject.SetActive(false);
        unlockStageByDiamond.gameObject.SetActive(false);
        switch (type)
        {
            case Stage.UnlockType.AD:
                unlockStageByAD.gameObject.SetActive(true);
                break;
            case Stage.UnlockType.Buy:
                unlockStageByDiamond.gameObject.SetActive(true);
                // The price shown is read from the Facade's stage record for this id, not passed
                // in.
                diamondPriceText.text = Facade.Instance.GetStageByID(stageID).unlockDiamondNum.ToString();
                break;
        }
    }

    void OnEnable()
    {
        // Listeners exist only while enabled, so load results that arrive while the popup is
        // disabled are not seen by it.
        EventHandler.RegisterEvent<int,float>("UpdateClipLoadProgress", UpdateClipLoadProgress);
        EventHandler.RegisterEvent<int>("OnLoadClipTaskSuccess", OnLoadClipTaskSuccess);
        EventHandler.RegisterEvent<int, string>("OnLoadClipTaskFailed", OnLoadClipTaskFailed);
    }

    void OnDisable()
    {
        EventHandler.UnregisterEvent<int, float>("UpdateClipLoadProgress", UpdateClipLoadProgress);
        EventHandler.UnregisterEvent<int>("OnLoadClipTaskSuccess", OnLoadClipTaskSuccess);
        EventHandler.UnregisterEvent<int, string>("OnLoadClipTaskFailed", OnLoadClipTaskFailed);
    }

    void UpdateClipLoadProgress(int id,float progress)
    {
        if (stageID == id)
        {
            this.loadProgress = progress;
        }
    }

    void OnLoadClipTaskSuccess(int id)
    {        
        if (stageID == id)
        {
            // If the user paused while the clip was loading, playing is false and the loaded clip
            // is neither assigned nor played.
            if (playing)
            {
                loading = false;
                audioSource.clip = Facade.Instance.GetClipByStageID(id);
                audioSource.Play();
            }
        }
    }

    public void OnLoadClipTaskFailed(int id, string msg)
    {
        if (stageID == id)
        {
            // A failed load resets to the stopped state, which also clears the loading flag and
            // hides the spinner.
            ChangePlayState(false);
        }
    }

	// Update is called once per frame
	void Update () {

        if (loading)
        {          
            // The fill counts down as progress rises, from full at 0 to empty at 1.
            loadingImage.fillAmount = 1 - loadProgress;
            if (!loadingCanvas.enabled)
            {
                loadingCanvas.enabled = true;
            }
        }
        else
        {
            if (loadingCanvas.enabled)
            {
                loadingCanvas.enabled = false;
            }
        }
	}

    /// <summary>
    /// 播放和暂停音乐
    /// </summary>
    public void ChangePlayState(bool newState)
    {
        if (newState)
        {
            playing = true;
            playStateImage.sprite = StageButtonUI.pauseSprite;
            AudioClip clip = Facade.Instance.GetClipByStageID(stageID);
            // A null clip means it is not loaded yet: the loading flag is set and a
            // CreateLoadClipTask event is raised with the stage id, asset name, Task mode and
            // "TL207"; playback then starts in OnLoadClipTaskSuccess.
            if (clip == null)
            {
                loading = true;
                Facade.Instance.stageSceneLoaded = false;
                EventHandler.ExecuteEvent<int, string, LoadActionMode, string>("CreateLoadClipTask", stageID, Facade.Instance.GetClipAssetNameByID(stageID), LoadActionMode.Task, "TL207");
            }
            else
            {
                loading = false;
                audioSource.clip = clip;
                audioSource.Play();
            }
        }
        else
        {
            playing = false;
            playStateImage.sprite = StageButtonUI.playSprite;
            // The canvas is hidden at once here rather than waiting for the next Update to notice
            // that loading is false.
            loadingCanvas.enabled = false;
            loading = false;
            audioSource.Stop();
        }
    }
}
