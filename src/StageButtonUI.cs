/*
 * Drives the reusable buttons of a stage list. OnSpawn adds click listeners, so each call adds
 * another set. InitUI binds a HomePanelStageButtonPool.StageElement both ways, since the element
 * also keeps a reference to its button and an inited flag, and OnRecyle undoes that binding.
 * Shared sprites live in static fields filled by InitStaticMember, which has to have run before a
 * subclass's InitUI reads playSprite or pauseSprite. Subclasses add an ad-unlock layout with
 * preview playback, a crown-unlock layout with a localized hint, and a crown variant with preview
 * playback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public abstract class StageButtonUI : MonoBehaviour
{
    public HomePanelStageButtonPool.StageElement myStageElement;

    public Text nameText;

    public Text authorText;

    public Image musicImage;

    protected string panelName = string.Empty;

    protected bool _inited = false;

    public bool rec;

    public static Sprite pauseSprite = null;

    public static Sprite playSprite;

    protected static bool staticInited = false;

    protected static Sprite gotCrownSprite;

    protected static Sprite gotCupSprite;

    protected static Sprite normalCrownSprite;

    protected static Sprite normalCupSprite;

    protected static Sprite normalCollectSprite;

    protected static Sprite collectSprite;

    /// <summary>
    /// The staticInited flag makes only the first call fetch sprites from Facade; later calls do
    /// nothing.
    /// </summary>
    public static void InitStaticMember()
    {
        if (!staticInited)
        {
            staticInited = true;
            pauseSprite = Facade.Instance.GetSprite("icon_home_player02");
            playSprite = Facade.Instance.GetSprite("icon_home_player");
            gotCrownSprite = Facade.Instance.GetSprite("icon_list_crown_hover");
            gotCupSprite = Facade.Instance.GetSprite("spr_jiangbei");
            normalCrownSprite = Facade.Instance.GetSprite("icon_list_crown_normal");
            normalCupSprite = Facade.Instance.GetSprite("spr_icon_jiangb");
            collectSprite = Facade.Instance.GetSprite("spr_icon_collect");
            normalCollectSprite = Facade.Instance.GetSprite("spr_icon_collect_normal");
        }
    }

    public abstract void OnSpawn();

    /// <summary>
    /// The element is pointed back at this button and marked inited, which the try-listen guard and
    /// OnRecyle rely on.
    /// </summary>
    public virtual void InitUI(HomePanelStageButtonPool.StageElement newStage, Transform parent, Vector2 pos, string panelName)
    {
        _inited = true;
        this.panelName = panelName;
        myStageElement = newStage;
        newStage.stageButtonUI = this;
        newStage.inited = true;

        musicImage.sprite = newStage.stageSprite;

        // Stage 113 gets a fixed Chinese title when the language is Simplified Chinese; every
        // other case uses the element's stageName.
        if(newStage.id == 113 && SimpleLocalization.Instance.Language == SystemLanguage.ChineseSimplified)
            nameText.text = "勿忘草";
        else
            nameText.text = newStage.stageName;

        authorText.text = newStage.author;
        // Passing false keeps local values on reparenting, and pos is then written as
        // localPosition, so it is relative to the new parent.
        transform.SetParent(parent, false);
        transform.localPosition = pos;
    }

    /// <summary>
    /// Clears the link from both sides so the element can later be bound to another button;
    /// myStageElement is dereferenced here, so it must still be set.
    /// </summary>
    public virtual void OnRecyle()
    {
        _inited = false;
        myStageElement.inited = false;
        myStageElement.stageButtonUI = null;
        myStageElement = null;
    }

    public virtual void ChangePlayStateUI(bool playing)
    {
    }
}

public class StageButtonUnlockByAD : StageButtonUI
{
    public Button unlockWithADButton;

    public Button tryListenButton;

    public Text maxDiamondText;

    public Image playStateImage;


    public Image loadingImage;

    public Canvas loadingCanvas;

    bool playing;

    public float rotateSpeed = -20f;

    /// <summary>
    /// Listeners read myStageElement when clicked, not when added, so a reused button acts on
    /// whatever stage it is bound to at that moment.
    /// </summary>
    public override void OnSpawn()
    {
        tryListenButton.onClick.AddListener(() =>
        {
            // Ignores the click when the button is unbound or when its element has since been
            // bound to a different button.
            if(myStageElement ==null || myStageElement.stageButtonUI != this)
            {
                return;
            }

            // "local" reports whether GetClipByStageID already had a clip before playback is
            // toggled: "1" if so, "0" if not.
            string localClip;
            if (Facade.Instance.GetClipByStageID(myStageElement.id) == null)
                localClip = "0";
            else
                localClip = "1";

            Facade.Instance.ChangeBGMPlayState(myStageElement.id, false);
            string pushTypeStr;
            if (rec)
                pushTypeStr = PushEventButton.PushEventType.Rec_TL.ToString();
            else
                pushTypeStr = PushEventButton.PushEventType.TL.ToString();
            Dictionary<string, string> par = new Dictionary<string, string>() 
                    { {"sid", myStageElement.id.ToString() }, { "u", Facade.Instance.GetUserInfo },{"unlocked","0" },{ "local", localClip } };
            PushEventButton.PushEvent(pushTypeStr, par);
        });

        unlockWithADButton.onClick.AddListener(() =>
        {
            if (!_inited)
                return;
            // The stage id is stored on Facade before the ShowRewardAD event fires, so it is in
            // place when the ad flow starts.
            Facade.Instance.unlockWithADTargetStageID = myStageElement.id;
            EventHandler.ExecuteEvent<string, PushEventButton.AdButton, string>("ShowRewardAD",
                "unlock_stage",
                PushEventButton.AdButton.AD_UNLOCK_STAGE, string.Empty);
        });
    }

    public override void InitUI(HomePanelStageButtonPool.StageElement newStage, Transform parent, Vector2 pos, string panelName)
    {
        base.InitUI(newStage, parent, pos, panelName);
        maxDiamondText.text = newStage.diamondMaxNum.ToString();

        // Shows the pause icon only when this stage is the current preview and its clip is loaded,
        // and the play icon otherwise. The disc rotation is reset because a reused button may
        // still hold the angle from a previous stage.
        if (Facade.Instance.NowTryListenerBGMID == newStage.id && Facade.Instance.GetClipByStageID(newStage.id) != null)
        {
            playing = true;
            playStateImage.sprite = pauseSprite;
        }
        else
        {
            playing = false;
            playStateImage.sprite = playSprite;
        }
        musicImage.transform.localEulerAngles = Vector3.zero;
    }

    public override void ChangePlayStateUI(bool playing)
    {
        base.ChangePlayStateUI(playing);
        playStateImage.sprite = playing ? pauseSprite : playSprite;
        this.playing = playing;
        // Stopping snaps the disc back to zero world rotation, undoing the spin that LateUpdate
        // applied.
        if (!playing)
            musicImage.transform.eulerAngles = Vector3.zero;
    }


    private void LateUpdate()
    {
        if (!_inited)
            return;

        // rotateSpeed is in degrees per second around the z axis; at -20 a full turn takes 18 s.
        if (playing)
            musicImage.transform.Rotate(Vector3.forward, Time.deltaTime * rotateSpeed);

        // The loading overlay shows only while this stage is both loading and the current preview.
        // fillAmount counts down: a progress of 0.25 gives 0.75, and 1.0 gives an empty image.
        if (myStageElement.isLoading && Facade.Instance.NowTryListenerBGMID == myStageElement.id)
        {
            loadingImage.fillAmount = 1 - myStageElement.loadingProgress;
            // enabled is written only when it changes, not every frame.
            if (!loadingCanvas.enabled)
                loadingCanvas.enabled = true;
        }
        else
        {
            if (loadingCanvas.enabled)
                loadingCanvas.enabled = false;
        }
    }
}

public class StageButtonUnlockByCrownUI : StageButtonUI
{
    public Text getDiamondNumText;

    public LocalizationOverrideExpandText unlockNeedCrownText;

    public LocalizationTextV2 localizationTextV2;

    public Text stageIDText;

    public Button tryButton;

    public override void OnSpawn()
    {
        // The localized hint text calls back here with its format string to fill in the crown
        // count.
        unlockNeedCrownText.onLanguageChangeAction = GetUnlockHintText;
        if (tryButton != null)
        {
            tryButton.onClick.AddListener(() =>
            {
                Facade.Instance.PlayStageByAd(myStageElement.id,true);
            });
        }
    }

    public override void InitUI(HomePanelStageButtonPool.StageElement stage, Transform parent, Vector2 pos, string panelName)
    {
        base.InitUI(stage, parent, pos, panelName);
        stageIDText.text = stage.Serialnumber;
        getDiamondNumText.text = stage.diamondMaxNum.ToString();

        // Refresh runs after the base binding, so anything it reads from myStageElement sees the
        // new stage.
        localizationTextV2.Refresh();
    }

    /// <summary>
    /// For example, format "Need {0}" with unlockCrownNum 12 gives "Need 12"; with no bound element
    /// the text is "NULL".
    /// </summary>
    private string GetUnlockHintText(string format)
    {
        if (myStageElement != null)
        {
            return string.Format(format, myStageElement.unlockCrownNum);
        }
        return "NULL";
    }
}

public class StageButtonUnlockByCrownUIHot : StageButtonUnlockByCrownUI
{
    public override void OnSpawn()
    {
        // The base listeners are added first. The added preview listener always sends Rec_TL,
        // carrying only the user info and the stage id.
        base.OnSpawn();
        tryListenButton.onClick.AddListener(() => 
        {
            string localClip;
            if (Facade.Instance.GetClipByStageID(myStageElement.id) == null)
                localClip = "0";
            else
                localClip = "1";

            Facade.Instance.ChangeBGMPlayState(myStageElement.id, false);
            string pushTypeStr;
            pushTypeStr = PushEventButton.PushEventType.Rec_TL.ToString();
            Dictionary<string, string> par = new Dictionary<string, string>()
                    { { "u", Facade.Instance.GetUserInfo }, { "sid", myStageElement.id.ToString() } };
            PushEventButton.PushEvent(pushTypeStr, par);
        });
    }

    public Button tryListenButton;

    public Image playStateImage;


    public Image loadingImage;

    public Canvas loadingCanvas;

    bool playing;

    public float rotateSpeed = -20f;


    /// <summary>
    /// Uses the same play-state and rotation handling as StageButtonUnlockByAD, without the diamond
    /// count.
    /// </summary>
    public override void InitUI(HomePanelStageButtonPool.StageElement newStage, Transform parent, Vector2 pos, string panelName)
    {
        base.InitUI(newStage, parent, pos, panelName);

        if (Facade.Instance.NowTryListenerBGMID == newStage.id && Facade.Instance.GetClipByStageID(newStage.id) != null)
        {
            playing = true;
            playStateImage.sprite = pauseSprite;
        }
        else
        {
            playing = false;
            playStateImage.sprite = playSprite;
        }
        musicImage.transform.localEulerAngles = Vector3.zero;
    }

    public override void ChangePlayStateUI(bool playing)
    {
        base.ChangePlayStateUI(playing);
        playStateImage.sprite = playing ? pauseSprite : playSprite;
        this.playing = playing;
        if (!playing)
            musicImage.transform.eulerAngles = Vector3.zero;
    }


    /// <summary>
    /// Uses the same per-frame spin and loading-overlay logic as StageButtonUnlockByAD, on this
    /// class's own fields.
    /// </summary>
    private void LateUpdate()
    {
        if (!_inited)
            return;

        if (playing)
            musicImage.transform.Rotate(Vector3.forward, Time.deltaTime * rotateSpeed);

        if (myStageElement.isLoading && Facade.Instance.NowTryListenerBGMID == myStageElement.id)
        {
            loadingImage.fillAmount = 1 - myStageElement.loadingProgress;
            if (!loadingCanvas.enabled)
                loadingCanvas.enabled = true;
        }
        else
        {
            if (loadingCanvas.enabled)
                loadingCanvas.enabled = false;
        }
    }
}
