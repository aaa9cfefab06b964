/*
 * Shows a stage that needs a VIP subscription: InitUI writes the diamond cap and picks the play or
 * pause sprite, and OnSpawn wires a try-listen button and a subscription button. The try-listen
 * handler checks that the bound stage element still points back at this button before toggling
 * preview playback through the Facade and pushing an analytics event. The private playing flag,
 * set by InitUI and ChangePlayStateUI, drives the icon spin and the loading overlay in LateUpdate.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StageButtonUnlockByVIPUI : StageButtonUI
{
    public Button tryListenButton;
    public Button subscriptionButton;
    public Text maxDiamondText;
    public Image playStateImage;
    public Image loadingImage;
    public Canvas loadingCanvas;

    private bool playing = false;

    public float rotateSpeed = -20;        //播放时转速

    public override void OnSpawn()
    {
        tryListenButton.onClick.AddListener(() =>
        {
            if (myStageElement == null || myStageElement.stageButtonUI != this) return;

            string local = Facade.Instance.GetClipByStageID(myStageElement.id) == null ? "0" : "1";
            Facade.Instance.ChangeBGMPlayState(myStageElement.id, false);

            string eventName = rec ? PushEventButton.PushEventType.Rec_TL.ToString() : PushEventButton.PushEventType.TL.ToString();

            Dictionary<string, string> eventValue = new Dictionary<string, string>();
            eventValue.Add("sid", myStageElement.id.ToString());
            eventValue.Add("u", Facade.Instance.GetUserInfo);
            eventValue.Add("unlocked", "0");
            eventValue.Add("local", local);
            PushEventButton.PushEvent(eventName, eventValue);
        });

        subscriptionButton.onClick.AddListener(() =>
        {
            // Passes the stage as a tag built from its id, so stage 12 gives "m_12".
            Facade.Instance.ShowVipPanel(false, 4, "m_" + myStageElement.id);
        });
    }

    public override void InitUI(HomePanelStageButtonPool.StageElement newStage, Transform parent, Vector2 pos, string panelName)
    {
        base.InitUI(newStage, parent, pos, panelName);

        maxDiamondText.text = newStage.diamondMaxNum.ToString();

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

        // Resets the icon angle so a reinitialised button does not keep the tilt left by an
        // earlier spin.
        musicImage.transform.localEulerAngles = Vector3.zero;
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

    void LateUpdate()
    {
        if (!_inited) return;

        if (playing)
        {
            musicImage.transform.Rotate(Vector3.forward, Time.deltaTime * rotateSpeed);        //音乐旋转
        }

        // The overlay shows only while this stage is both loading and the current try-listen
        // stage; the fill is 1 minus progress, so a progress of 0.4 gives 0.6.
        if (myStageElement.isLoading && Facade.Instance.NowTryListenerBGMID == myStageElement.id)
        {
            loadingImage.fillAmount = 1 - myStageElement.loadingProgress;
            if (!loadingCanvas.enabled) loadingCanvas.enabled = true;
        }
        else
        {
            if (loadingCanvas.enabled) loadingCanvas.enabled = false;
        }
    }
}
