/*
 * Shows a stage that is unlocked with diamonds: InitUI writes its price and diamond cap and sets
 * the play sprite, while OnSpawn wires the try-listen, ad-trial and buy buttons to Facade calls.
 * Each handler first checks that the bound stage element still points back at this button, so a
 * click on a button whose element now belongs to another button does nothing. InitUI and
 * ChangePlayStateUI set the private playing flag, and LateUpdate reads it every frame to spin
 * musicImage and to show the loading overlay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StageButtonUnlockByDiamondUI : StageButtonUI
{
    public Text pricesText;
    public Button tryButton;
    public Button tryListenButton;
    public Button buyButton;
    public Text maxDiamondText;
    public Image playStateImage;
    public Image loadingImage;
    public Canvas loadingCanvas;

    private bool playing = false;

    /// <summary>
    /// Degrees per second about the Z axis; at -20 and a 0.05 s frame the icon turns by -1 degree.
    /// </summary>
    public float rotateSpeed = -20;        //播放时转速

    public override void OnSpawn()
    {
        tryListenButton.onClick.AddListener(() =>
        {
            if (myStageElement == null || myStageElement.stageButtonUI != this) return;

            // Read before ChangeBGMPlayState so the event's local field gives the clip state at
            // the moment of the click.
            string local = Facade.Instance.GetClipByStageID(myStageElement.id) == null ? "0" : "1";
            Facade.Instance.ChangeBGMPlayState(myStageElement.id, false);
            string eventName = rec ? PushEventButton.PushEventType.Rec_TL.ToString() : PushEventButton.PushEventType.TL.ToString();

            Dictionary<string, string> eventValue = new Dictionary<string, string>();
            eventValue.Add("sid", myStageElement.id.ToString());
            eventValue.Add("u", Facade.Instance.GetUserInfo);
            // Always "0" from this button; the unlocked-stage button sends "1".
            eventValue.Add("unlocked", "0");
            eventValue.Add("local", local);
            PushEventButton.PushEvent(eventName, eventValue);
        });

        tryButton.onClick.AddListener(() =>
        {
            if (myStageElement == null || myStageElement.stageButtonUI != this) return;
            Facade.Instance.PlayStageByAd(myStageElement.id, rec);
        });

        buyButton.onClick.AddListener(() =>
        {
            if (myStageElement == null || myStageElement.stageButtonUI != this) return;
            Facade.Instance.TryBuyStageWithDiamond(myStageElement.id, rec);
        });
    }

    public override void InitUI(HomePanelStageButtonPool.StageElement newStage, Transform parent, Vector2 pos, string panelName)
    {
        base.InitUI(newStage, parent, pos, panelName);

        pricesText.text = newStage.unlockDiamondNum.ToString();

        maxDiamondText.text = newStage.diamondMaxNum.ToString();

        // Shows pause only when this stage is the current try-listen stage and its clip is already
        // available; a stage whose clip is still loading keeps the play sprite.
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

        if (myStageElement.isLoading && Facade.Instance.NowTryListenerBGMID == myStageElement.id)
        {
            // The fill shrinks as loading advances: a progress of 0.25 gives a fill of 0.75.
            loadingImage.fillAmount = 1 - myStageElement.loadingProgress;
            if (!loadingCanvas.enabled) loadingCanvas.enabled = true;
        }
        else
        {
            if (loadingCanvas.enabled) loadingCanvas.enabled = false;
        }
    }
}
