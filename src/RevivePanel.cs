/*
 * Runs the revive countdown shown after a failed stage. The wait length comes from
 * playerData.ReviveWaitTime0425 through the time delegate set in Awake. OnEnable restarts the
 * count, and Update lowers it each frame unless paused or an ad is playing; once it drops below
 * zero, Update hides the panel and calls ShowGameOverPanel. After 30% of the wait has passed, the
 * skip button appears and the small continue button slides in. The continue and diamond buttons
 * ask Facade for a revive and send analytics events whether or not it succeeds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
//------------------------------------------------------------------------------------
// RevivePanel : 游戏失败复活相关的面板
//------------------------------------------------------------------------------------
public class RevivePanel : MonoBehaviour
{
    public Text hintText;
    public Text progressText;
    public Text timeCountText;
    public GameObject continueButton;//继续按钮
    public GameObject continueButtonSmall;//小继续按钮
    public GameObject continueByRewardButton;//试玩42s后显示按钮
    public GameObject continueByDiamondButton;//钻石按钮
    public Button skipButton;//跳过按钮
    public Image progressImage;//进度图片
    System.Func<float> time;
    float timeCount;
    bool stop = false;//是否暂停
    public bool showSmallContinueButton = false;//显示小按钮
    bool playSmallContinueAnim = false;//播放继续C按钮动画
    float timeCount4SmallContinueAnim;//继续按钮动画计数
    public float smallContinueAnimTime = 1;//按钮动画时间
    /// <summary>
    /// Restarts the full countdown, while ContinuePlay resumes from where Pause stopped it.
    /// </summary>
    public void RePlay()
    {
        stop = false;
        timeCount = time();
    }
    public void ContinuePlay()
    {
        stop = false;
    }
    public void Pause()
    {
        stop = true;
    }
    void Awake()
    {
        var playerData = Facade.Instance.playerData;
        // Zero is treated as unset and replaced by 5 on the shared player data.
        if (playerData.ReviveWaitTime0425 == 0) { playerData.ReviveWaitTime0425 = 5; }
        // The field is read on each call, so a later change to it affects the fill ratio and the
        // 30% check at once.
        this.time = () => { return playerData.ReviveWaitTime0425; };
    }
    void OnEnable()
    {
        timeCount = time();
        skipButton.gameObject.SetActive(false);
        continueButtonSmall.gameObject.SetActive(false);
        stop = false;
        playSmallContinueAnim = false;
    }
    public void Start()
    {
        continueButton.GetComponent<Button>().onClick.AddListener(OnClickContinueButton);
        continueButtonSmall.GetComponent<Button>().onClick.AddListener(OnClickContinueButton);
        continueByDiamondButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            bool revived = Facade.Instance.OnClickReviveAtRevivePanelWithDiamond();
            if (revived)
            {
                string eventStr = PushEventButton.PushEventType.Revive.ToString();
                var reviveDict = new Dictionary<string, string>();
                reviveDict.Add("sid", Facade.Instance.NowStageID.ToString());
                reviveDict.Add("rt", "diamond");
                reviveDict.Add("wt", this.time().ToString());
                PushEventButton.PushEvent(eventStr, reviveDict);

            }
            // DiamondRevive is sent with a = "1" whether or not the revive happened, while the
            // coin path sends "0" on failure.
            var pushEventType = PushEventButton.PushEventType.DiamondRevive.ToString();
            var dict = new Dictionary<string, string>();
            dict.Add("p", "206");
            dict.Add("a", "1");
            dict.Add("id", Facade.Instance.NowStageID.ToString());
            dict.Add("u", Facade.Instance.GetUserInfo);
            dict.Add("wt", this.time().ToString());
            PushEventButton.PushEvent(pushEventType, dict);
        });
        skipButton.onClick.AddListener(() =>
       {
           gameObject.SetActive(false);
           Facade.Instance.ShowGameOverPanel();
       });
    }
    void OnClickContinueButton()
    {
        var revived = Facade.Instance.OnClickReviveAtRevivePanel();
        if (revived)
        {
            string eventStr = PushEventButton.PushEventType.Revive.ToString();
            var reviveDict = new Dictionary<string, string>();
            reviveDict.Add("sid", Facade.Instance.NowStageID.ToString());
            reviveDict.Add("rt", "coin");
            reviveDict.Add("wt", this.time().ToString());
            PushEventButton.PushEvent(eventStr, reviveDict);

        }
        var pushEventType = PushEventButton.PushEventType.CoinRevive.ToString();
        var dict = new Dictionary<string, string>();
        dict.Add("p", "206");
        dict.Add("a", revived ? "1" : "0");
        dict.Add("id", Facade.Instance.NowStageID.ToString());
        dict.Add("u", Facade.Instance.GetUserInfo);
        dict.Add("wt", this.time().ToString());
        PushEventButton.PushEvent(pushEventType, dict);
    }
    void Update()
    {
        if (this.stop == true || AdsManager.Instance.playing == true)
        {
            return;
        }
        timeCount -= Time.deltaTime;
        // With a wait of 5, the panel closes on the first frame after about 5 s of unpaused time;
        // the code below still runs in that frame.
        if (timeCount < 0)
        {
            this.gameObject.SetActive(false);
            Facade.Instance.ShowGameOverPanel();
        }
        else
        {
            progressImage.fillAmount = timeCount / time();
            // The cast truncates, so 4.7 s left shows "4".
            timeCountText.text = ((int)timeCount).ToString();
        }
        if (playSmallContinueAnim)
        {
            timeCount4SmallContinueAnim = timeCount4SmallContinueAnim + Time.deltaTime;
            if (timeCount4SmallContinueAnim > smallContinueAnimTime)
            {
                timeCount4SmallContinueAnim = smallContinueAnimTime;
                playSmallContinueAnim = false;
            }
            // Slides x from 709.19 to 484 over smallContinueAnimTime seconds and keeps y.
            continueButtonSmall.transform.localPosition = new Vector2(Mathf.Lerp(709.19f, 484, timeCount4SmallContinueAnim / smallContinueAnimTime), continueButtonSmall.transform.localPosition.y);
        }
        if (!skipButton.gameObject.activeSelf)
        {
            // With a wait of 5, this fires once more than 1.5 s have elapsed (timeCount below
            // 3.5). It runs once per enable, because the skip button stays active until OnEnable
            // hides it again.
            if (time() - timeCount > time() * 0.3f)
            {
                playSmallContinueAnim = true;
                continueButtonSmall.transform.localPosition = new Vector3(709.19f, continueButtonSmall.transform.localPosition.y);
                // The slide runs even when showSmallContinueButton is false; the button is just
                // left inactive.
                continueButtonSmall.SetActive(showSmallContinueButton);
                timeCount4SmallContinueAnim = 0;
                skipButton.gameObject.SetActive(true);
            }
        }
    }
}
