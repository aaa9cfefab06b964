/*
 * Shows in-game progress and a row of crown or cup icons. In cup mode progress is drawn as a
 * slider; in other modes it is shown as percent text. The handlers registered in Awake drive the
 * panel: "OnGotCrown" and "OnGotCup" change one icon and start a scale pop, which Update plays
 * over animTime using animCurve. "ShowCupProgress" and "ShowCrownProgress" reset every icon.
 * OnDestroy removes the same handlers.
 */
using UnityEngine;
using UnityEngine.UI;

public class StagePlayerPanel : MonoBehaviour
{
    public Text scoreText;
    public GameObject progressTop;
    public ScoreAnim scoreAnim;
    [SerializeField]
    private Text progressText;

    public Slider progressSlider;

    public Image[] itemArray;
    public AnimationCurve animCurve;
    public float animTime;
    public Transform animTarget;
    float timeCount = 0;

    /// <summary>
    /// Last shown progress; repeated values are ignored. Because it starts at 0, a first call with
    /// 0 changes nothing, so Awake writes "0%" itself.
    /// </summary>
    int cacheProgress;


    public GameObject glowDot;
    public GameObject dot;

    public Sprite spr_crownNormal;
    public Sprite spr_crownActive;
    public Sprite spr_cupNormal;
    public Sprite spr_cupActive;

    public void UpdateProgress(int progress)
    {
        if (cacheProgress != progress)
        {
            cacheProgress = progress;
            if (StageManager.gameMode != GameMode.CupMode)
            {
                progressText.text = cacheProgress + "%";
            }
            else
            {
                // In cup mode the top marker is hidden at exactly 100 and shown otherwise; the
                // slider runs 0 to 1, so 45 gives 0.45.
                if (progress == 100)
                {
                    if (progressTop.activeSelf)
                    {
                        progressTop.SetActive(false);
                    }
                }
                else if (!progressTop.activeSelf)
                {
                    progressTop.SetActive(true);
                }
                progressSlider.value = progress * 0.01f;
            }
        }
    }

    /// <summary>
    /// Restores the icon and any running pop to full scale first; only an active state starts a new
    /// pop on this icon.
    /// </summary>
    public void UpdateCrownState(int index, bool active)
    {
        timeCount = 0;
        itemArray[index].transform.localScale = Vector3.one;
        if (animTarget != null) animTarget.localScale = Vector3.one;
        if (active) animTarget = itemArray[index].transform;
        itemArray[index].sprite = active ? spr_crownActive : spr_crownNormal;
    }

    public void UpdateCupState(int index, bool active)
    {
        timeCount = 0;
        itemArray[index].transform.localScale = Vector3.one;
        if (animTarget != null) animTarget.localScale = Vector3.one;
        if (active) animTarget = itemArray[index].transform;
        itemArray[index].sprite = active ? spr_cupActive : spr_cupNormal;
    }

    void Update()
    {
        if (animTarget != null)
        {
            Vector3 v3 = Vector3.one;
            timeCount += Time.deltaTime;
            // The curve gets elapsed time over animTime as its input, and its value scales x and y
            // while z stays 1. After animTime the pop stops and the last scale remains.
            float value = animCurve.Evaluate(timeCount / animTime);
            v3.x = v3.y = value;
            animTarget.localScale = v3;
            if (timeCount > animTime) animTarget = null;
        }
    }

    public void ShowCupProgress()
    {
        foreach (Image i in itemArray)
        {
            i.sprite = spr_cupNormal;
        }
        UpdateProgress(0);
    }

    public void ShowCrownProgress()
    {
        foreach (Image i in itemArray)
        {
            i.sprite = spr_crownNormal;
        }
        UpdateProgress(0);
    }
    /// <summary>
    /// Icons reset to crowns here; cup mode swaps the percent text for the slider.
    /// </summary>
    void OnEnable()
    {
        ShowCrownProgress();
        if (StageManager.gameMode == GameMode.CupMode)
        {
            progressText.gameObject.SetActive(false);
            progressSlider.gameObject.SetActive(true);
        }
        else
        {
            progressText.gameObject.SetActive(true);
            progressSlider.gameObject.SetActive(false);
        }
    }

    void Awake()
    {
        // The events registered here are unregistered in OnDestroy.
        progressText.text = 0 + "%";
        EventHandler.RegisterEvent<int, bool>("OnGotCrown", UpdateCrownState);

        EventHandler.RegisterEvent<int, bool>("OnGotCup", UpdateCupState);

        EventHandler.RegisterEvent("ShowCupProgress", ShowCupProgress);
        EventHandler.RegisterEvent("ShowCrownProgress", ShowCrownProgress);
    }

    void OnDestroy()
    {
        EventHandler.UnregisterEvent<int, bool>("OnGotCrown", UpdateCrownState);
        EventHandler.UnregisterEvent<int, bool>("OnGotCup", UpdateCupState);
        EventHandler.UnregisterEvent("ShowCupProgress", ShowCupProgress);
        EventHandler.UnregisterEvent("ShowCrownProgress", ShowCrownProgress);
    }
}
