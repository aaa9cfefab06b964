/*
 * Shows a stage the player has unlocked: InitUI fills in its stage number, progress percentage,
 * crown or cup row and collect icon, and OnSpawn wires the try-listen, play, rank and collect
 * buttons. Collect state lives on the stage element; the collect handler flips it and broadcasts
 * ChangeCollectState, and every spawned button of this type has registered a handler that
 * refreshes its icon when the id matches. The private playing flag, set by InitUI and
 * ChangePlayStateUI, is read in Update to spin musicImage and to show the loading overlay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StageButtonUnlockedUI : StageButtonUI
{
    public Image playStateImage;
    public Button tryListenButton;
    public Button playButton;
    public Empty4Raycast tryListenRaycast;
    public Transform line;
    public Transform line2;

    /// <summary>
    /// Only one of these two rows is active at a time; UpdateProgressAndCrownUIAndCup chooses
    /// between them by the cup count.
    /// </summary>
    public GameObject crownsParentNode;
    public GameObject cupParentNode;
    public Image[] crownImageArray;
    public Image[] cupImageArray;
    public Text progressText;
    public Text gotDiamondsText;
    public Transform diamondIcon;
    public Transform rank;
    public Text stageIDText;
    public Image stageIDImage;

    public Image collectImage;
    public Button collectButton;

    public Image loadingImage;
    public Canvas loadingCanvas;

    private bool playing = false;

    public float rotateSpeed = -20;        //播放时转速

    public override void OnSpawn()
    {
        tryListenButton.onClick.AddListener(() =>
        {
            Facade.Instance.ChangeBGMPlayState(myStageElement.id, false);
            string eventName = rec ? PushEventButton.PushEventType.Rec_TL.ToString() : PushEventButton.PushEventType.TL.ToString();

            Dictionary<string, string> eventValue = new Dictionary<string, string>();
            eventValue.Add("sid", myStageElement.id.ToString());
            eventValue.Add("u", Facade.Instance.GetUserInfo);
            // Reports unlocked as "1" and, unlike the locked-stage buttons, sends no local field.
            eventValue.Add("unlocked", "1");
            PushEventButton.PushEvent(eventName, eventValue);
        });

        // Captured by the play handler below and kept between clicks; it holds -1 until the first
        // click.
        int nowPlayID = -1;
        playButton.onClick.AddListener(() =>
        {
            nowPlayID = myStageElement.id;

            // The result decides both the "1" or "0" value of the first event and whether the
            // second event is pushed at all.
            bool success = Facade.Instance.OnMenuSceneClickPlay(nowPlayID, true, "PLAY");

            PushEventButton.PushEvent("201_P_" + nowPlayID, success == true ? "1" : "0", "000", PushEventButton.PushEventType.Play.ToString());

            if (success)
            {
                string eventName = rec ? PushEventButton.PushEventType.Rec_Play.ToString() : PushEventButton.PushEventType.NewPlay.ToString();

                Dictionary<string, string> eventValue = new Dictionary<string, string>();
                eventValue.Add("sid", nowPlayID.ToString());
                eventValue.Add("p", "201");
                eventValue.Add("u", Facade.Instance.GetUserInfo);
                PushEventButton.PushEvent(eventName, eventValue);
            }
        });

        rank.GetComponent<Button>().onClick.AddListener(() =>
        {
            string eventName = PushEventButton.PushEventType.Rank.ToString();
            Dictionary<string, string> eventValue = new Dictionary<string, string>();
            eventValue.Add("u", Facade.Instance.GetUserInfo);
            eventValue.Add("p", "201_" + myStageElement.id);
            PushEventButton.PushEvent(eventName, eventValue);

            // Raised after the analytics push, passing both the id and the stage name to the
            // ShowStageRankByName handlers.
            EventHandler.ExecuteEvent("ShowStageRankByName", myStageElement.id, myStageElement.stageName);
        });


        collectButton.onClick.AddListener(() =>
        {
            // Flipped on the stage element rather than on this button, so InitUI reads the same
            // state again when that element is bound later.
            myStageElement.collect = !myStageElement.collect;

            string eventName = myStageElement.collect ? PushEventButton.PushEventType.Collect.ToString() : PushEventButton.PushEventType.CollectCancel.ToString();
            Dictionary<string, string> eventValue = new Dictionary<string, string>();
            eventValue.Add("u", Facade.Instance.GetUserInfo);
            eventValue.Add("sid", myStageElement.id.ToString());
            eventValue.Add("p", panelName);
            PushEventButton.PushEvent(eventName, eventValue);

            Facade.Instance.ShowMessagePanel(myStageElement.collect ? SimpleLocalization.Instance.GetTextFixArabic("add_success") : SimpleLocalization.Instance.GetTextFixArabic("add_cancel"), false, true, 3f);

            // This button's own icon is refreshed by its handler for this event, not inside the
            // click handler.
            EventHandler.ExecuteEvent("ChangeCollectState", myStageElement.id, myStageElement.collect);
        });

        // Registered once per OnSpawn; the handler does nothing until _inited is set and ignores
        // other stage ids.
        EventHandler.RegisterEvent("ChangeCollectState", (int _id, bool _collect) =>
        {
            if (_inited)
            {
                if (myStageElement.id == _id)
                {
                    collectImage.sprite = _collect ? StageButtonUI.collectSprite : StageButtonUI.normalCollectSprite;
                }
            }
        });
    }

    public override void InitUI(HomePanelStageButtonPool.StageElement newStage, Transform parent, Vector2 pos, string panelName)
    {
        base.InitUI(newStage, parent, pos, panelName);

        // Id 76 or 999 shows the rank button; id 77 hides it.
        rank.gameObject.SetActive(newStage.id <= 76 || newStage.id == 999);     //黄色星星稳定版76张

        // Fixed to true, so the play icon and its raycast are always enabled and the play-state
        // branch always runs.
        bool recommended = true;
        playStateImage.enabled = recommended;
        tryListenRaycast.raycastTarget = recommended;

        if (recommended)
        {
            if (Facade.Instance.NowTryListenerBGMID == newStage.id
              && Facade.Instance.GetClipByStageID(newStage.id) != null)
            {
                playing = true;

                playStateImage.sprite = StageButtonUI.pauseSprite;
            }
            else
            {
                playing = false;

                playStateImage.sprite = StageButtonUI.playSprite;
            }
        }

        // The number badge, image and text together, appears only when the stage has a serial
        // number.
        if (newStage.Serialnumber != string.Empty)
        {
            stageIDText.text = newStage.Serialnumber;

            stageIDImage.enabled = true;
            stageIDText.enabled = true;
        }
        else
        {
            stageIDImage.enabled = false;
            stageIDText.enabled = false;
        }

        musicImage.transform.eulerAngles = Vector3.zero;

        UpdateProgressAndCrownUIAndCup(Facade.Instance.GetProgress(newStage.id), Facade.Instance.GetCrown(newStage.id), Facade.Instance.GetCup(newStage.id));

        UpdateGotDiamondNumUI(Facade.Instance.GetDiamond(newStage.id));

        collectImage.sprite = myStageElement.collect ? StageButtonUI.collectSprite : StageButtonUI.normalCollectSprite;
    }

    /// <summary>
    /// Marks the first num crowns as got: with three images and num 2, images 0 and 1 get the got
    /// sprite and image 2 the normal one; a num at or above the length fills all of them.
    /// </summary>
    private void UpdateGotCrownNumUI(int num)
    {
        for (int i = 0; i != crownImageArray.Length; ++i)
        {
            crownImageArray[i].sprite = i < num ? StageButtonUI.gotCrownSprite : StageButtonUI.normalCrownSprite;
        }
    }

    private void UpdateGotCupNumUI(int num)
    {
        for (int i = 0; i != cupImageArray.Length; ++i)
        {
            cupImageArray[i].sprite = i < num ? StageButtonUI.gotCupSprite : StageButtonUI.normalCupSprite;
        }
    }

    /// <summary>
    /// A value of 57 shows as "57%".
    /// </summary>
    private void UpdateProgressTextUI(int value)
    {
        progressText.text = value + "%";
    }

    public void UpdateGotDiamondNumUI(int num)
    {
    }

    public override void ChangePlayStateUI(bool playing)
    {
        base.ChangePlayStateUI(playing);

        playStateImage.sprite = playing ? StageButtonUI.pauseSprite : StageButtonUI.playSprite;
        this.playing = playing;
        if (!playing)
        {
            musicImage.transform.eulerAngles = Vector3.zero;
        }
    }

    void Update()
    {
        if (!_inited) return;

        if (playing)
        {
            musicImage.transform.Rotate(Vector3.forward, Time.deltaTime * rotateSpeed);        //音乐旋转
        }

        // The fill is 1 minus loading progress, so the overlay empties as loading completes; the
        // canvas is toggled only when its state changes.
        if (myStageElement.isLoading && myStageElement.id == Facade.Instance.NowTryListenerBGMID)
        {
            loadingImage.fillAmount = 1 - myStageElement.loadingProgress;
            if (!loadingCanvas.enabled) loadingCanvas.enabled = true;
        }
        else
        {
            if (loadingCanvas.enabled) loadingCanvas.enabled = false;
        }
    }

    public void UpdateProgressAndCrownUIAndCup(int progress, int crown, int cup)
    {
        UpdateProgressTextUI(progress);
        // Cups take precedence over crowns: with crown 3 and cup 1 only the cup row shows, with
        // one got cup; with cup 0 the crown row shows up to 3 got crowns.
        if (cup > 0)
        {
            UpdateGotCupNumUI(cup);
            crownsParentNode.SetActive(false);
            cupParentNode.SetActive(true);
        }
        else
        {
            UpdateGotCrownNumUI(crown);
            crownsParentNode.SetActive(true);
            cupParentNode.SetActive(false);
        }
    }
}
