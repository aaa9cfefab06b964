/*
 * Drives a prize wheel whose eight slots under giftparents are filled from one group of a lottery
 * configuration. A spin button asks Facade for a prize, either from a random roll or from a given
 * value. Update then turns the wheel along an animation curve until that prize's slot reaches the
 * top, and a coroutine shows the gift panel and hides this one. The isrotate flag is shared by the
 * spin starters and Update: it is false while a spin runs, which blocks the buttons. Every five
 * seconds Update also checks whether the calendar day has changed.
 */
using Firebase.Analytics;
using Firebase.Messaging;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LotteryPanel : MonoBehaviour {
    public Button CloseButton;
    public Button Receive;
    public Button Second;
    public Button Third;
    public Button First;
    public Image ReceiveGold;
    public GameObject Pointer;
    public Transform giftparents;
    public RectTransform rectTransform;
    public GameObject Bingo;
    public GameObject nocouline;
    /// <summary>
    /// True when no spin is running; the button handlers start a spin only while it is true, and
    /// Update sets it back when the animation ends.
    /// </summary>
    private bool isrotate;
    /// <summary>
    /// Spin length in seconds; Update moves turnTimeCount toward it and samples curve at
    /// turnTimeCount / turnTime.
    /// </summary>
    public float turnTime = 5;
    public float speed;
    public float mdelta;
    /// <summary>
    /// The roll shown in percent; the one-argument RotateLottery draws it anew, while the
    /// two-argument overload shows whatever value it already holds.
    /// </summary>
    private int value;
    /// <summary>
    /// 显示没有抽奖次数
    /// </summary>
    public Text nocount;
    public Button close_2;
    /// <summary>
    /// gift池
    /// </summary>
    public PureObjectPool<GiftUI> giftpool;
    /// <summary>
    /// 显示数字
    /// </summary>
    public Text percent;
    /// <summary>
    /// 显示组数
    /// </summary>
    public Text day;
    public Text days;
    /// <summary>
    /// Index 0–7 of the wheel slot whose gift matches the drawn prize; it keeps its previous value
    /// if no slot name matches.
    /// </summary>
    private int id;
    private Lottery getlottery;
    /// <summary>
    /// Call counter that Rotaty uses to cycle through the three probability groups.
    /// </summary>
    private int t;
    /// <summary>
    /// Final z angle of the spin: five backward turns (-1800 degrees) plus the signed angle that
    /// brings the chosen slot to the wheel's up direction.
    /// </summary>
    private float turnTargetAngle;
    /// <summary>
    /// Starting angle of the lerp, taken from the chosen slot's current z rotation.
    /// </summary>
    private float startTurnTargetAngle;
    private float turnTimeCount;
    /// <summary>
    /// Adds up frame time so the day-change check in Update runs about every five seconds.
    /// </summary>
    private float timeCount;
    /// <summary>
    /// Stops Update from subscribing a second onSync handler while a network time request is still
    /// pending.
    /// </summary>
    private bool waitSync = false;
    /// <summary>
    /// Maps normalised spin time 0..1 to lerp progress, so its shape sets how the wheel speeds up
    /// and slows down.
    /// </summary>
    public AnimationCurve curve;
    public List<GameObject> gifts = new List<GameObject>();
    public List<GameObject> lotterys = new List<GameObject>();
    public List<GameObject> lotteries = new List<GameObject>();
    public List<GiftUI> giftUIs = new List<GiftUI>();
    public List<Vector3> uiposiotion = new List<Vector3>();
    public List<int> uis = new List<int>();

    void Start() {
        mdelta = 1.5f;
        Bingo.SetActive(false);
        // Marks the wheel as idle so the first button press can start a spin.
        isrotate = true;
        Bingo.SetActive(false);
    }
    /// <summary>
    /// 显示Panel
    /// </summary>
    public bool IsDisplay() {
        return gameObject.activeSelf;
    }
    /// <summary>
    /// close Panel
    /// </summary>
    public void close() {
        gameObject.SetActive(false);
        Bingo.SetActive(false);
    }
    /// <summary>
    /// 根据抽奖次数激活button
    /// </summary>
    public void ShowLotteries(int numbers) {
        // A value of 0 shows Receive here, while the string overload shows First; other values
        // outside 0–2 change only the lotterys entry below.
        switch (numbers) {
            case 0:
                Receive.gameObject.SetActive(true);
                break;
            case 1:
                Second.gameObject.SetActive(true);
                break;
            case 2:
                Third.gameObject.SetActive(true);
                break;
            default:
                break;
        }
        // numbers indexes lotterys directly, so it must be less than the list's count or this
        // throws.
        lotterys[numbers].gameObject.SetActive(true);
        nocount.gameObject.SetActive(false);
        nocouline.SetActive(false);
    }
    /// <summary>
    /// int.Parse throws on text that is not an integer; unlike the int overload, this one does not
    /// touch lotterys.
    /// </summary>
    public void ShowLotteries(string number) {
        switch (int.Parse(number)) {
            case 0:
                First.gameObject.SetActive(true);
                break;
            case 1:
                Second.gameObject.SetActive(true);
                break;
            case 2:
                Third.gameObject.SetActive(true);
                break;
            default:
                break;
        }
        nocount.gameObject.SetActive(false);
        nocouline.SetActive(false);
    }
    /// <summary>
    /// 抽奖次数用完
    /// </summary>
    public void NoLotteryCount() {
        // Hides the first lotterys entry and Third, shows the no-count text and its line, and
        // leaves Close available.
        lotterys[0].gameObject.SetActive(false);
        CloseButton.gameObject.SetActive(true);
        Bingo.SetActive(false);
        Third.gameObject.SetActive(false);
        nocount.gameObject.SetActive(true);
        nocouline.SetActive(true);
    }
    /// <summary>
    /// 刷新组数
    /// </summary>
    public void Rotaty() {
        // t is raised before the switch, so the first call takes case 1 (second group), and later
        // calls go third, first, second, and so on.
        t++;
        switch (t % 3) {
            case 0:
                // Each branch calls the group getter twice: once to update the shown percentage
                // and once to start the spin.
                Facade.Instance.ChanggeLotteryPercent(Facade.Instance.SetLotteryFirstDayCycle());
                RotateLottery(Facade.Instance.SetLotteryFirstDayCycle());
                break;
            case 1:
                Facade.Instance.ChanggeLotteryPercent(Facade.Instance.SetLotterySecondDayCycle());
                RotateLottery(Facade.Instance.SetLotterySecondDayCycle());
                break;
            case 2:
                Facade.Instance.ChanggeLotteryPercent(Facade.Instance.SetLotteryThirdDayCycle());
                RotateLottery(Facade.Instance.SetLotteryThirdDayCycle());
                break;
        }
    }
    /// <summary>
    /// 根据概率获取奖励
    /// </summary>
    public void RotateLottery(int newnumber, int values) {
        // Spins toward the prize Facade returns for values, labelling the group with newnumber; no
        // random roll is drawn here.
        day.text = "概率组" + newnumber.ToString();
        Bingo.SetActive(false);
        // Clearing isrotate lets Update run the animation and blocks the buttons until it ends.
        isrotate = false;
        // Close stays hidden until Update finishes the spin.
        CloseButton.gameObject.SetActive(false);
        // LotteryTime holds DateTime ticks as text, and long.Parse throws if it is empty or not
        // numeric.
        if ( new System.DateTime(long.Parse(Facade.Instance.playerData.LotteryTime)).Date <= System.DateTime.Now.Date)
        {
            // A stored date of today or earlier is replaced with the current ticks; a later stored
            // date is left as it is.
            Facade.Instance.playerData.LotteryTime = System.DateTime.Now.Ticks.ToString();
        }
     
        speed = 240;
        percent.text = value.ToString();
        getlottery = Facade.Instance.GMLottery(values);
        // Checks all eight slots and keeps the last one whose first child's name equals the
        // prize's nameid; every slot needs a child, or GetChild(0) throws.
        for (int i = 0; i < 8; i++) {
            if (giftparents.GetChild(i).GetChild(0).name == getlottery.nameid) {
                id = i;
            }
        }
        float signedAngle = Vector3.Angle(giftparents.transform.up, Quaternion.AngleAxis(giftparents.GetChild(id).eulerAngles.z, Vector3.forward) * Vector3.right);
        // target is Vector3.right turned by the slot's z angle, which is the direction the slot
        // points in the xy plane.
        Vector3 target = Quaternion.AngleAxis(giftparents.GetChild(id).eulerAngles.z, Vector3.forward) * Vector3.right;
        // Angle returns 0..180 degrees; the sign of the cross product's z part makes it positive
        // when up lies counter-clockwise of target, so target (1,0,0) with up (0,1,0) gives +90.
        signedAngle = Vector3.Angle(giftparents.transform.up, target) * Mathf.Sign(Vector3.Dot(Vector3.forward, Vector3.Cross(target, giftparents.transform.up)));
        // A correction of +90, for example, gives a final angle of -1710.
        turnTargetAngle = -1800 + signedAngle;
        startTurnTargetAngle = giftparents.GetChild(id).eulerAngles.z;

        // Resetting the timer restarts the Update animation from startTurnTargetAngle.
        turnTimeCount = 0;
        // Above seven sign-ins, a spin whose day count equals 1 is logged as free and any other as
        // ad plus the count; at seven or fewer sign-ins, every spin is logged as ad plus the
        // count.
        if (Facade.Instance.GetSignInCount() > 7) {

            if (Facade.Instance.playerData.LotteryCounr1Day == 1)
            {
                PushEventButton.PushEvent(PushEventButton.PushEventType.lottery.ToString(), new Dictionary<string, string>() { { "spin", "Free" } });
            }
            else
            {
                PushEventButton.PushEvent(PushEventButton.PushEventType.lottery.ToString(), new Dictionary<string, string>() { { "spin", "ad" + Facade.Instance.playerData.LotteryCounr1Day } });
            }
     
        }
        else {
           
            PushEventButton.PushEvent(PushEventButton.PushEventType.lottery.ToString(), new Dictionary<string, string>() { { "spin", "ad"+ Facade.Instance.playerData.LotteryCounr1Day } });
        }
        // A second event records the sign-in count, the day's spin count and the chosen slot,
        // separated by spaces, for example "9 2 5".
        PushEventButton.PushEvent(PushEventButton.PushEventType.lottery.ToString(), new Dictionary<string, string>() { { "r", Facade.Instance.GetSignInCount() + " " + Facade.Instance.GetLotteryCount1Day() + " " + id } });

        if (Facade.LogEnabled)
        {
            UnityEngine.Debug.LogWarning("抽到了" + id);
        }
    }

    /// <summary>
    /// 根据概率获取奖励
    /// </summary>
    public void RotateLottery(int newnumber) {
        day.text = "概率组" + newnumber.ToString();
        Bingo.SetActive(false);
        isrotate = false;
        CloseButton.gameObject.SetActive(false);

        if (new System.DateTime(long.Parse(Facade.Instance.playerData.LotteryTime)).Date <= System.DateTime.Now.Date)
        {
            Facade.Instance.playerData.LotteryTime = System.DateTime.Now.Ticks.ToString();
        }

        speed = 240;
        // With int bounds Random.Range leaves out the maximum, so the roll runs from 0 to 9999; it
        // is passed with newnumber to GetGift to choose the prize.
        value = Random.Range(0, 10000);
        percent.text = value.ToString();
        getlottery = Facade.Instance.GetGift(value, newnumber);
        for (int i = 0; i < 8; i++) {
            if (giftparents.GetChild(i).GetChild(0).name == getlottery.nameid) {
                id = i;
            }
        }
        // The slot angle, target angle and analytics steps below match the two-argument overload.
        float signedAngle = Vector3.Angle(giftparents.transform.up, Quaternion.AngleAxis(giftparents.GetChild(id).eulerAngles.z, Vector3.forward) * Vector3.right);
        Vector3 target = Quaternion.AngleAxis(giftparents.GetChild(id).eulerAngles.z, Vector3.forward) * Vector3.right;
        signedAngle = Vector3.Angle(giftparents.transform.up, target) * Mathf.Sign(Vector3.Dot(Vector3.forward, Vector3.Cross(target, giftparents.transform.up)));
        turnTargetAngle = -1800 + signedAngle;
        startTurnTargetAngle = giftparents.GetChild(id).eulerAngles.z;

        turnTimeCount = 0;

       

        if (Facade.Instance.GetSignInCount() > 7) {
            if (Facade.Instance.playerData.LotteryCounr1Day == 1) {
                PushEventButton.PushEvent(PushEventButton.PushEventType.lottery.ToString(), new Dictionary<string, string>() { { "spin", "Free" } });
            }
            else {
                PushEventButton.PushEvent(PushEventButton.PushEventType.lottery.ToString(), new Dictionary<string, string>() { { "spin", "ad"+ Facade.Instance.playerData.LotteryCounr1Day } });
            }
           
        }
        else {
            PushEventButton.PushEvent(PushEventButton.PushEventType.lottery.ToString(), new Dictionary<string, string>() { { "spin", "ad"+ Facade.Instance.playerData.LotteryCounr1Day } });
        }
        PushEventButton.PushEvent(PushEventButton.PushEventType.lottery.ToString(), new Dictionary<string, string>() { { "r" ,Facade.Instance.GetSignInCount()+" "+ Facade.Instance.GetLotteryCount1Day()+" "+id} });
        if (Facade.LogEnabled)
        {
            UnityEngine.Debug.LogWarning("抽到了" + id);
        }
    }

    /// <summary>
    /// 第三次抽奖
    /// </summary>
    public void ThirdLottery() {
        // Runs only when no spin is going. ShowLotteryPanelUI is called before the count goes up,
        // so it still sees the count from before this spin.
        if (isrotate == true) {
            
            ShowLotteryPanelUI();
            Facade.Instance.LotteryCountUp();
            RotateLottery(Facade.Instance.SetLotteryThirdDayCycle());
            // No further spin button remains after this one, so Receive is hidden and the no-count
            // text is shown at once.
            Third.gameObject.SetActive(false);
            Receive.gameObject.SetActive(false);
            nocount.gameObject.SetActive(true);
            nocouline.SetActive(true);
            // The percentage is updated only after RotateLottery has already chosen the prize.
            Facade.Instance.ChanggeLotteryPercent(Facade.Instance.SetLotteryThirdDayCycle());
        }
    }
    /// <summary>
    /// 第二次抽奖
    /// </summary>
    public void SecondLottery() {
        if (isrotate == true) {
            ShowLotteryPanelUI();
            Facade.Instance.LotteryCountUp();
            RotateLottery(Facade.Instance.SetLotterySecondDayCycle());
            Second.gameObject.SetActive(false);
            // Third is shown, but its Button component is disabled, so it cannot be pressed until
            // ShowGift enables it again after the spin.
            Third.gameObject.SetActive(true);
            Third.enabled = false;
            Facade.Instance.ChanggeLotteryPercent(Facade.Instance.SetLotterySecondDayCycle());
        }
    }
    /// <summary>
    /// 第一次抽奖
    /// </summary>
    public void FirstLottery() {
        if (isrotate == true) {
            ShowLotteryPanelUI();
            // Above seven sign-ins, the first spin stores the current time as Facade's final
            // sign-in time.
            if (Facade.Instance.GetSignInCount() > 7) {
                Facade.Instance.finalSignInTime = System.DateTime.Now;
            }
            Facade.Instance.LotteryCountUp();
            First.gameObject.SetActive(false);
            RotateLottery(Facade.Instance.SetLotteryFirstDayCycle());
            Third.gameObject.SetActive(false);
            Second.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 初始化奖励
    /// </summary>
    public void IniteLottery(LotteryConfig lotteryConfig, int newnumber) {
        // If slot 0 already holds a gift, the first child of each of the eight slots is destroyed
        // at once and the list is started again. This means RotateLottery's name search cannot
        // match an old child.
        if (giftparents.GetChild(0).childCount >= 1) {
            giftUIs = new List<GiftUI>();
            for (int i = 0; i < 8; i++) {
                DestroyImmediate(giftparents.GetChild(i).GetChild(0).transform.gameObject);
            }
        }
        for (int i = 0; i < 8; i++) {
            // Group newnumber reads config entries 8·(newnumber−1) through 8·(newnumber−1)+7, so
            // group 2 uses indices 8–15 and group numbers start at 1.
            Lottery lottery = lotteryConfig.lotterieslist[i + 8 * (newnumber - 1)];
            // The label is written on the loaded prefab before Instantiate, so the new copy
            // carries that text.
            GiftUI giftPrefab = Facade.Instance.ResourcesLoad<GiftUI>("pfb_Gift" + lottery.nameid);
            //设置预制件数量
            switch (lottery.type) {
                // Types 0–2 show the count after an x, types 3 and 4 show it followed by H, and
                // any other type leaves the prefab's text unchanged.
                case "0":
                    giftPrefab.number.text = "x" + lottery.number;
                    break;
                case "1":
                    giftPrefab.number.text = "x" + lottery.number;
                    break;
                case "2":
                    giftPrefab.number.text = "x" + lottery.number;
                    break;
                case "3":
                    giftPrefab.number.text = lottery.number + "H";
                    break;
                case "4":
                    giftPrefab.number.text = lottery.number + "H";
                    break;
            }
            GiftUI giftUI = GameObject.Instantiate(giftPrefab, giftparents.GetChild(i));
            // RotateLottery's slot search compares against this name.
            giftUI.name = lottery.nameid;
            giftUIs.Add(giftUI);
        }
        if (giftUIs.Count == 8) {
            for (int i = 0; i < 8; i++) {
                Lottery lottery = lotteryConfig.lotterieslist[i + 8 * (newnumber - 1)];
                // Each pass replaces giftpool with a pool whose factory returns giftUIs[i] and
                // whose recycle callback calls OnRecyle; after the loop the field holds the pool
                // built for the last slot.
                giftpool = new PureObjectPool<GiftUI>(
                    (pool) => {
                        return giftUIs[i];
                    },
                    (pool, obj) => {
                        obj.OnRecyle();
                    }
                    );
                GiftUI gift = giftpool.Allocate();
                lottery.number = lotteryConfig.lotterieslist[i + 8 * (newnumber - 1)].number;
                gift.InitUI(lottery);
                // showimage is set on the config entry only after InitUI has already received that
                // entry.
                lottery.showimage = Facade.Instance.GetSprite("Lottery0" + lottery.nameid);
            }
        }
    }
    /// <summary>
    /// 显示抽奖界面UI
    /// </summary>
    public void ShowLotteryPanelUI() {
        // With fewer than three spins today, the no-count text is hidden and the button for the
        // next spin is shown; otherwise only the no-count text is shown.
        if (Facade.Instance.GetLotteryCount1Day() < 3) {
            nocount.gameObject.SetActive(false);
            nocouline.SetActive(false);
            // Above seven sign-ins, the first spin uses Receive and ad events are logged only from
            // the second spin on. Otherwise First is used and ad events are logged each time this
            // runs.
            if (Facade.Instance.GetSignInCount() > 7) {
                if (Facade.Instance.GetLotteryCount1Day() >= 1)
                {
                    PushEventButton.PushEvent(PushEventButton.PushEventType.ad_buttonshow.ToString(), new Dictionary<string, string>() { { "p", "lottery" } });
                    PushEventButton.PushEvent(PushEventButton.PushEventType.ad_shouldshow.ToString(), new Dictionary<string, string>() { { "p", "lottery" } });
                }
                switch (Facade.Instance.GetLotteryCount1Day()) {
                    case 0:
                        Receive.gameObject.SetActive(true);
                        Receive.enabled = true;
                        First.gameObject.SetActive(false);
                        Second.gameObject.SetActive(false);
                        break;
                    case 1:
                        Second.gameObject.SetActive(true);
                        Third.gameObject.SetActive(false);
                        break;
                    case 2:
                        Third.gameObject.SetActive(true);
                        Second.gameObject.SetActive(false);
                        break;
                    default:
                        break;
                }
            }
            else {
                PushEventButton.PushEvent(PushEventButton.PushEventType.ad_buttonshow.ToString(), new Dictionary<string, string>() { { "p", "lottery" } });
                PushEventButton.PushEvent(PushEventButton.PushEventType.ad_shouldshow.ToString(), new Dictionary<string, string>() { { "p", "lottery" } });
                switch (Facade.Instance.GetLotteryCount1Day()) {
                    case 0:
                        First.gameObject.SetActive(true);
                        First.enabled = true;
                        Receive.gameObject.SetActive(false);
                        break;
                    case 1:
                        Second.gameObject.SetActive(true);
                        Third.gameObject.SetActive(false);
                        break;
                    case 2:
                        Third.gameObject.SetActive(true);
                        Second.gameObject.SetActive(false);
                        break;
                    default:
                        break;
                }
            }
        }
        else {
            nocount.gameObject.SetActive(true);
            nocouline.SetActive(true);
        }
    }

    System.DateTime cacheDateTime = System.DateTime.Now;

    private void Update() {
        // While a spin runs, the angle is lerped by curve at the elapsed fraction; for example,
        // with turnTime 5 and 2.5 s gone, the curve is sampled at 0.5.
        if (!isrotate && turnTimeCount < turnTime) {
            turnTimeCount += Time.deltaTime;
            giftparents.eulerAngles = new Vector3(0, 0, Mathf.Lerp(startTurnTargetAngle, turnTargetAngle, curve.Evaluate(turnTimeCount / turnTime)));
            // The frame that first takes turnTimeCount past turnTime ends the spin and starts
            // ShowGift. This happens only once, because the outer condition fails on later frames.
            if (turnTimeCount > turnTime) {
                isrotate = true;
                CloseButton.gameObject.SetActive(true);

                // Bingo is moved onto the prize gift in the chosen slot to mark it.
                Bingo.transform.position = giftparents.GetChild(id).GetChild(0).transform.position;

                Bingo.SetActive(true);
               
                StartCoroutine(ShowGift(getlottery)); 
            }
        } else {
            // On any other frame Close is shown.
            CloseButton.gameObject.SetActive(true);
        }
        timeCount += Time.deltaTime;
        // A new day of the year that is later than the cached time updates the cache and resets
        // lottery time. The reset runs at once if network time is synced, or else when the next
        // sync request reports success.
        if (timeCount > 5) {
            timeCount = 0;
            System.DateTime now = System.DateTime.Now;
            if (now.DayOfYear != cacheDateTime.DayOfYear) {
                // Only a forward change counts; if the clock is earlier than the cached time,
                // nothing happens and the cache is kept.
                if (now > cacheDateTime) {
                    cacheDateTime = System.DateTime.Now;
                    if (NetTime.Instance.Sync) {
                        Facade.Instance.LotteryTimeReset();
                    } else {
                        if (!waitSync) {
                            waitSync = true;
                            // onSync is first declared as null so the lambda can refer to itself
                            // and unsubscribe after its first call.
                            System.Action<bool, bool> onSync = null;
                            onSync = (r, sync) => {
                                if (sync) {
                                    Facade.Instance.LotteryTimeReset();
                                } else {
                                    // If the sync fails, an event logs a reason chosen by r.
                                    PushEventButton.PushEvent(PushEventButton.PushEventType.ClickLottery_Fialed.ToString(), new System.Collections.Generic.Dictionary<string, string>() { { "r", r ? "用户改时间了" : "获取失败" } });
                                }
                                // waitSync is cleared whatever the result, so a later day change
                                // can subscribe again.
                                waitSync = false;    
                                NetTime.Instance.onRequestFinish -= onSync;
                            };
                            NetTime.Instance.onRequestFinish += onSync;
                        }
                    }
                }
            }
        }
        // The panel deactivates itself whenever Facade says it should not show; once it is
        // inactive, Update stops running, so it must be turned back on from elsewhere.
        gameObject.SetActive(Facade.Instance.LotteryPanelShowAble());
    }

    /// <summary>
    /// Waits 1.2 s after the spin, then hands the prize to the gift panel, enables Second and Third
    /// again and hides this panel. The steps after that still run in the same frame, since no later
    /// yield follows.
    /// </summary>
    IEnumerator ShowGift(Lottery lottery) {
        float starttime = Time.time;
        yield return new WaitForSeconds(1.2f);
        Facade.Instance.ShowGiftPanel(lottery);
        Second.enabled = true;
        Third.enabled = true;
        Facade.Instance.closeLotterry();
        gameObject.SetActive(false);
        float anglef = 0;
        // Sets rectTransform to a fixed angle for slot id: slots 0 and 1 give -22.5 and -67.5, and
        // later slots give 22.5 + 45·(id−2), so id 5 gives 157.5.
        if(id < 2)
        {
            anglef = -22.5f - 45 * id;
        }
        else
        {
            anglef = 22.5f + 45 * (id -2);
        }
       
        rectTransform.rotation = new Quaternion(0, 0, 0, 0);
        rectTransform.Rotate(new Vector3(0, 0, anglef),Space.World);
        // The shown percentage switches to the next spin's group: the second group after one spin,
        // the third after two.
        if(Facade.Instance.GetLotteryCount1Day() == 1)
        {
            Facade.Instance.ChanggeLotteryPercent(Facade.Instance.SetLotterySecondDayCycle());
        }
        if (Facade.Instance.GetLotteryCount1Day() == 2)
        {
            Facade.Instance.ChanggeLotteryPercent(Facade.Instance.SetLotteryThirdDayCycle());
        }
    }

}
