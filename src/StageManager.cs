/*
 * Runs one music-synced stage as a Unity component: a stage clock (clipTimeCount) advances by
 * frame time times stageSpeed, and the AudioSource pitch follows the same speed so sound and clock
 * stay in step. The clock is handed to one StageController section at a time from the controllers
 * array, moving to the next section once its startTimePoint has passed. Death, revive, endless
 * rounds (counted by isFinish) and full restarts all rewind the clock, reset sections and restart
 * the delayed audio start in Update. Crowns and cups picked up since the last clear are tracked so
 * a revive can undo them. Background colours are blended through a shared ColorTransitionAnim that
 * calls back into ChangeStageColor.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// RequireComponent makes Unity add an AudioSource alongside this component; Initialize fetches it
/// with GetComponent, and its pitch is always set to stageSpeed.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class StageManager : MonoBehaviour
{
    /// <summary>
    /// Serializable so arrays of it, such as stageColorList, can be edited in the Inspector.
    /// </summary>
    [System.Serializable]
    public struct StageColorIndexAndTime
    {
        public int index;
        public float time;
    }

    [HideInInspector]
    public AudioSource audioSource;

    /// <summary>
    /// Static fields survive scene loads and are shared by every instance; PlayEndAnim reads
    /// firstPlay and gameMode to choose between the end animation and an endless round.
    /// </summary>
    public static bool firstPlay = false;
    public static GameMode gameMode = GameMode.Normal;
    public bool auto;
    /// <summary>
    /// Awake adds the Facade music delay to this, and Update waits this long, scaled by speed,
    /// before the stage starts moving.
    /// </summary>
    public float delayTime;
    /// <summary>
    /// Stage time that passes before the clip reaches position 0; Initialize adds delayTime into
    /// it, and clipLengh and the rotation checks add it to clip-relative times.
    /// </summary>
    public float offsetTime;

    /// <summary>
    /// A negative value means the start has not been scheduled yet; Initialize, Revive,
    /// ResetStage4Endless and RestartStage set it to -1 so Update runs the delayed start again.
    /// </summary>
    public float startMoveTime;
    private bool moving;

    /// <summary>
    /// Multiplier for both the stage clock and the audio pitch; stageTargetSpeed is where a smooth
    /// change in Update is heading.
    /// </summary>
    public static float stageSpeed = 1f;
    public static float stageTargetSpeed = 1f;

    public static StageColorConfig stageColorConfig;
    public int nextStageColorIndex;
    public int nowStageColorIndex;
    public StageColorIndexAndTime[] stageColorList = new StageColorIndexAndTime[]
        {
            new StageColorIndexAndTime()
            {
                index = 0,
                time = 0,
            },
        };

    public int score;
    public int normalScore;
    public int combo;
    public int topScore;

    /// <summary>
    /// Crowns gained since the last ClearTmpCrownAndCup; ResetCrownOnRevive subtracts this from
    /// crown. tmpCup does the same for gotCupCount.
    /// </summary>
    int tmpCrown;
    public int crown;

    int tmpCup;
    public int gotCupCount;

    public int diamond;
    public List<Vector2> RotateTime = new List<Vector2>();
    public int finalRewardDiamond;
    public List<int> rewardDiamondIndex;

    /// <summary>
    /// IDs are given in InitStageManager as 0, 1, 2 and so on, following controller order and then
    /// list order within each controller.
    /// </summary>
    Dictionary<GameObject, int> cupIDMap = new Dictionary<GameObject, int>();
    Dictionary<Crown, int> crownIDMap = new Dictionary<Crown, int>();

    public StageController[] controllers;
    public int xzfdirecation = 1;
    public List<float> RotateStartTime;
    public float size = 5f;
    public float vage = -0.5f;
    private int rotatecount = 1;
    /// <summary>
    /// Index into crownTransfList of the next crown that raises the speed; Update skips the check
    /// while it equals 2. Initialize and RestartStage set 2, while ResetStage4Endless sets 0.
    /// </summary>
    public int speedUpIndex = 2;
    private List<Transform> crownTransfList = new List<Transform>();
    /// <summary>
    /// Holds 0 followed by the times of crown points in the first controller's LineRecord;
    /// UpdateProgress uses these as the boundaries of its three thirds.
    /// </summary>
    List<float> crownTimePoint = new List<float>();
    public List<AnimationCurve> curves = new List<AnimationCurve>();
    public AnimationCurve curve;


    private float angle = 45f;
    /// <summary>
    /// Audio clip length plus offsetTime: the stage time at which stageProgressValue reaches 1.
    /// </summary>
    private float clipLengh;
    /// <summary>
    /// The stage clock. It only advances in Update once moving is true, and Revive,
    /// ResetStage4Endless and RestartStage rewind it.
    /// </summary>
    public float clipTimeCount;
    public int nowControllerIndex;
    /// <summary>
    /// 播放終點動畫
    /// </summary>
    public bool waitEndAnim;
    public int reviveCount;
    public StageController stageController { get; private set; }

    /// <summary>
    /// Reads stageController, which is null after a death or after OnEndAnimPlayEnd.
    /// </summary>
    public bool stageTransitionFinish
    {
        get
        {
            return !stageController.transition;
        }
    }

    public Camera mainCamera;
    public Transform light;
    public static SpriteRenderer backgroundlight;

    #region 減速功能
    /// <summary>
    /// A smooth speed change: Update blends from speedUpdateStartValue to stageTargetSpeed over 8
    /// seconds, measured from speedUpdateStartTime.
    /// </summary>
    public bool speedUpdate;
    public float speedUpdateStartTime;
    public float speedUpdateStartValue;
    #endregion

    public bool shouldrotate;
    float times;
    float endtime;
    float dtime;
    /// <summary>
    /// The progress bar is split into three equal parts, one per crown segment.
    /// </summary>
    const float k1_3 = 1f / 3f;

    public float StartAngle;
    float timeCount4StartMove;

    /// <summary>
    /// Snapshots of the speed state, taken when a revive point is passed after at least one
    /// finished run; Revive restores the target speed and the speed-up index from them.
    /// </summary>
    float reviveSpeed;
    float reviveTargetSpeed;
    public int reviveSpeedUpIndex;
    /// <summary>
    /// While true, Update returns at once; ResetStage4Endless sets it.
    /// </summary>
    public bool waitEndlessAnim;

    #region 終點特效
    /// <summary>
    /// Created once in InitStageManager and kept across scene loads with DontDestroyOnLoad, so each
    /// new manager only rebinds it.
    /// </summary>
    public static EndAnim endAnim = null;
    #endregion

    public void RestartScene()
    {
        mainCamera.transform.eulerAngles = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Returns the fraction of clipLengh elapsed, capped at 1: clipTimeCount 30 with clipLengh 120
    /// gives 0.25, and OnEndAnimPlayEnd pushes the clock past the end so this reads 1.
    /// </summary>
    public float stageProgressValue
    {
        get
        {
            float f = clipTimeCount / clipLengh;
            return f > 1 ? 1 : f;
        }
    }

    /// <summary>
    /// A smooth call only records the start point and lets Update blend over 8 seconds, leaving the
    /// pitch to follow each frame. An immediate call sets the pitch and both speeds at once and
    /// cancels any blend in progress.
    /// </summary>
    public void UpdateStageSpeed(float newSpeed, bool smooth)
    {
        stageTargetSpeed = newSpeed;
        if (smooth)
        {
            speedUpdateStartValue = stageSpeed;
            speedUpdateStartTime = Time.time;
            speedUpdate = true;
        }
        else
        {
            speedUpdate = false;
            audioSource.pitch = newSpeed;
            stageSpeed = stageTargetSpeed = newSpeed;
        }
    }

    /// <summary>
    /// Enabling the component starts Update and fires OnEnable; the stage start button is hidden
    /// once play begins.
    /// </summary>
    public void StartPlay()
    {
        Facade.Instance.stageSceneLoaded = true;
        CheckMuteState();
        enabled = true;

        if (startButton != null)
            startButton.gameObject.SetActive(false);
    }
    public void CheckMuteState()
    {
    }
    /// <summary>
    /// Closes the colour animation, hides the start button and every object tagged Stage, then
    /// reports a Show_201 event carrying the user info.
    /// </summary>
    public void OnStage2Menu()
    {
        colorTransitionAnim.Close();
        if (startButton != null)
            startButton.gameObject.SetActive(false);
        var physicsControllers = GameObject.FindGameObjectsWithTag("Stage");
        foreach (var physicsController in physicsControllers)
            physicsController.SetActive(false);

        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        eventValue.Add("u", Facade.Instance.GetUserInfo);
        PushEventButton.PushEvent("Show_201", eventValue);
    }

    /// <summary>
    /// Static and kept with DontDestroyOnLoad, so one start marker is reused across stage loads and
    /// only moved or reactivated.
    /// </summary>
    private static Transform startButton = null;
    public static StageManager Instance = null;

    /// <summary>
    /// Instance and the basic fields are set before the early returns, so the singleton exists even
    /// when no Facade or no controllers are present; in those cases InitStageManager is skipped.
    /// </summary>
    void Awake()
    {
        Instance = this;
        isFinish = 0;
        auto = GMController.stageAutoMode;
        reviveCount = 0;
        mainCamera = Camera.main;
        if (Facade.Instance == null)
            return;
        delayTime += Facade.Instance.MusicDelay;

        if (controllers == null || controllers.Length == 0)
            return;

        InitStageManager();
    }

    /// <summary>
    /// Must run once per set of controllers: a second call with the same cups or crowns makes
    /// Dictionary.Add throw on the repeated keys, and crownTimePoint would gain a second copy of
    /// its points.
    /// </summary>
    public void InitStageManager()
    {
        Facade.Instance.ResetStars();
        var index = 0;
        var linecontroller = controllers[0].GetComponent<LineRecord>();

        // The leading 0 makes the first segment run from the stage start to the first crown point.
        crownTimePoint.Add(0);
        foreach (var item in linecontroller.timePointConfigList)
        {
            if (item.crown)
            {
                crownTimePoint.Add(item.time);
            }
        }

        foreach (var controller in controllers)
        {
            controller.Initialize(index++);
            foreach (var cup in controller.cupList)
            {
                // Using the current Count as the value gives each cup the next free ID across all
                // controllers.
                cupIDMap.Add(cup, cupIDMap.Count);
            }

            foreach (var crownObj in controller.crowns)
            {
                crownIDMap.Add(crownObj, crownIDMap.Count);
                crownTransfList.Add(crownObj.transform);
            }
        }

        if (colorTransitionAnim == null)
        {
            // Parented to the main camera and kept in a static field, so later managers reuse it
            // instead of creating another.
            colorTransitionAnim = Instantiate(Facade.Instance.ResourcesLoad<ColorTransitionAnim>("pfb_ColorTransitionAnim"), mainCamera.transform, false);
        }
        colorTransitionAnim.Open();
        // The animation drives colour changes by calling back into ChangeStageColor with a blend
        // factor.
        colorTransitionAnim.changeColorAction = ChangeStageColor;
        if (controllers[nowControllerIndex] is BreakLineStageController)
        {
            if (startButton == null)
            {
                startButton = Instantiate(Facade.Instance.ResourcesLoad<Transform>("pfb_lineStartPoint"));
                DontDestroyOnLoad(startButton.gameObject);
            }
            else
                startButton.gameObject.SetActive(true);

        }

        nextStageColorIndex = nowStageColorIndex = Facade.Instance.GetSceneStartColor(Facade.Instance.NowStageID);

        if (endAnim == null)
        {
            endAnim = Instantiate(Facade.Instance.ResourcesLoad<EndAnim>("pfb_EndAnim"));
            DontDestroyOnLoad(endAnim.gameObject);
        }

        // endAnim outlives the scene, so each new manager points it back at itself and hides it
        // until PlayEndAnim.
        endAnim.stageManager = this;
        endAnim.gameObject.SetActive(false);
    }

    #region 背景色控制
    private static ColorTransitionAnim colorTransitionAnim;
    /// <summary>
    /// Scratch buffer of candidate colour indices for Update2NextStageColor.
    /// </summary>
    int[] rangeArray = new int[20];
    public void ChangeStageColorCallByInit()
    {
        // A blend factor of 1 applies the target colours in full.
        ChangeStageColor(nowStageColorIndex, nextStageColorIndex, 1);
    }
    #endregion

    /// <summary>
    /// Called when the end animation finishes. Disabling the component stops Update, and
    /// stageController is cleared, so nothing that reads it should run until Active is called
    /// again.
    /// </summary>
    public void OnEndAnimPlayEnd()
    {
        //鎖定waitendanim所在的計時點
        clipTimeCount = clipLengh + 100f;
        stageController.OnStageFinish();
        waitEndAnim = false;
        isFinish++;
        stageController.skinGO.SetActive(false);
        enabled = false;
        Facade.Instance.ShowGameOverPanel();
        stageController = null;
    }

    public readonly static int[] targetDiamond = new int[] { 3, 7, 15, 20 };
    public readonly static int[] rewardDiamond = new int[] { 6, 14, 30, 40 };

    /// <summary>
    /// Normal mode, or a first play, shows the end animation 15 units above the given position and
    /// sets waitEndAnim. Any other case raises PlayEndlssAnim with ResetStage4Endless as the
    /// callback, the next round number and the current target speed.
    /// </summary>
    public void PlayEndAnim(Vector3 position)
    {
        if (gameMode == GameMode.Normal || firstPlay)
        {
            endAnim.transform.position = position + Vector3.up * 15;
            endAnim.gameObject.SetActive(true);
            endAnim.StartPlay();
            waitEndAnim = true;
        }
        else
        {
            EventHandler.ExecuteEvent<System.Action, int, float>("PlayEndlssAnim", ResetStage4Endless, (isFinish + 1), stageTargetSpeed);
        }
    }

    /// <summary>
    /// Stage IDs 15 to 18 pick from colour indices 5 up to the config count, and all other stages
    /// pick from 0 to 4, always leaving out the current index. For example, current index 2 on a
    /// normal stage gives the candidates 0, 1, 3 and 4, and one of them is picked at random.
    /// </summary>
    public void Update2NextStageColor()
    {
        var L = 0;
        var R = 0;
        var stageID = Facade.Instance.NowStageID;
        if (stageID == 15 || stageID == 16 || stageID == 17 || stageID == 18)
        {
            L = 5;
            R = stageColorConfig.dataList.Count;
        }
        else
        {
            R = 5;
            L = 0;
        }
        var index = 0;
        for (int i = L; i < R; i++)
        {
            if (i == nowStageColorIndex)
                continue;
            rangeArray[index] = i;
            index++;
        }
        // The int overload of Random.Range excludes its maximum, so only the filled slots 0 to
        // index-1 can be chosen.
        nextStageColorIndex = rangeArray[Random.Range(0, index)];
        colorTransitionAnim.PlayAnim(nowStageColorIndex, nextStageColorIndex, stageSpeed);
        // The current index moves to the target as soon as the animation is started, so the next
        // call excludes the new colour.
        nowStageColorIndex = nextStageColorIndex;
    }

    /// <summary>
    /// Blends four colours from two config entries by f, which Color.Lerp clamps to the range 0 to
    /// 1. Camera background and light are set directly, and only BreakLineStageController sections
    /// receive the line colours.
    /// </summary>
    public void ChangeStageColor(int startIndex, int targetIndex, float f)
    {
        var startColors = stageColorConfig.dataList[startIndex];
        var targetColors = stageColorConfig.dataList[targetIndex];

        var data = new StageColorConfig.Data();
        data.background = Color.Lerp(startColors.background, targetColors.background, f);
        data.light = Color.Lerp(startColors.light, targetColors.light, f);
        data.lineComboPointColor = Color.Lerp(startColors.lineComboPointColor, targetColors.lineComboPointColor, f);
        data.lineNormalPointColor = Color.Lerp(startColors.lineNormalPointColor, targetColors.lineNormalPointColor, f);

        mainCamera.backgroundColor = data.background;
        backgroundlight.color = data.light;

        foreach (var controller in controllers)
        {
            if (controller is BreakLineStageController)
            {
                controller.OnStageColorChange(data);
            }
        }
    }

    /// <summary>
    /// Prepares a run without starting it. Every section gets its own copy of the skin, the first
    /// section is activated and the clip is set at speed 1. enabled is left false, so Update only
    /// begins after StartPlay.
    /// </summary>
    public void Initialize(GameObject skinPfb, AudioClip clip)
    {
        startMoveTime = -1;
        score = 0;
        normalScore = 0;
        Facade.Instance.UpdateStageCombo(0);
        clipTimeCount = 0;
        diamond = 0;

        // Adds to the current value, so offsetTime grows by delayTime on every call.
        offsetTime += delayTime;

        foreach (var controller in controllers)
        {
            controller.skinGO = Instantiate(skinPfb, controller.transform, false);
        }
        // Activates the section at nowControllerIndex, which Initialize itself does not reset.
        Active(controllers[nowControllerIndex]);

        if (controllers[nowControllerIndex] is BreakLineStageController && startButton != null)
        {
            startButton.position = controllers[nowControllerIndex].position;
        }

        audioSource = GetComponent<AudioSource>();
        UpdateStageSpeed(1f, false);
        audioSource.clip = clip;
        moving = false;
        clipLengh = audioSource.clip.length + offsetTime;
        enabled = false;
        Facade.Instance.UpdateStagePlayerPanel();
        EventHandler.ExecuteEvent("ShowCrownProgress");
        speedUpIndex = 2;
        reviveTargetSpeed = 1;
        reviveSpeedUpIndex = 2;
        reviveSpeed = 1;

    }

    /// <summary>
    /// Normal mode fills the bar in thirds between crown points. For example, with points [0, 20,
    /// 40, 60] and clock 30, the last point reached is index 1, so the percent is 1/3 + (10 / 20) /
    /// 3 = 0.5. After one finished run the thirds span 0 to point 1 and point 1 to point 3; after
    /// two runs the last third spans 0 to point 2. Other modes use stageProgressValue.
    /// </summary>
    void UpdateProgress()
    {
        float percent = 0;
        if (gameMode == GameMode.Normal)
        {
            if (isFinish == 0)
            {
                int index = 0;
                for (int i = 0; i != crownTimePoint.Count; i++)
                {
                    if (clipTimeCount >= crownTimePoint[i])
                    {
                        index = i;
                    }
                }
                // Indexing at index + 1 needs at least four entries in crownTimePoint while index
                // is below 3.
                if (index < 3)
                {
                    percent = k1_3 * index + (clipTimeCount - crownTimePoint[index]) / (crownTimePoint[index + 1] - crownTimePoint[index]) * k1_3;
                }
                else
                {
                    percent = 1;
                }
            }
            else if (isFinish == 1)
            {
                if (clipTimeCount < crownTimePoint[1])
                {
                    percent = clipTimeCount / crownTimePoint[1] * k1_3;
                }
                else
                {
                    percent = (clipTimeCount - crownTimePoint[1]) / (crownTimePoint[3] - crownTimePoint[1]) * k1_3 + k1_3;
                }
            }
            else if (isFinish == 2 && clipTimeCount < crownTimePoint[2])
            {
                percent = clipTimeCount / crownTimePoint[2] * k1_3 + k1_3 * 2;
            }
            else
            {
                percent = 1;
            }
        }
        else
        {
            percent = stageProgressValue;
        }


        // Truncated to a whole percent, so 0.499 shows as 49.
        Facade.Instance.UpdateStagePanelProgress((int)(percent * 100));
    }

    /// <summary>
    /// Per frame: advance any smooth speed blend, scale delta by speed, run the delayed start until
    /// moving, then advance the clock, update progress, drive the active section and apply crown
    /// speed-ups.
    /// </summary>
    void Update()
    {
        if (waitEndlessAnim)
            return;

        if (speedUpdate)
        {
            if (Time.time - speedUpdateStartTime < 8f)
            {
                // For example, going from 1 to 1.1, four seconds in gives 1 + 0.1 × 0.5 = 1.05.
                stageSpeed = Mathf.Lerp(speedUpdateStartValue, stageTargetSpeed, (Time.time - speedUpdateStartTime) / 8f);
            }
            else
            {
                stageSpeed = stageTargetSpeed;
                speedUpdate = false;
            }
            audioSource.pitch = stageSpeed;
        }
        float deltaTime = Time.deltaTime * stageSpeed;

        if (!moving)
        {
            // The first frame schedules the start delayTime ahead; after that the counter advances
            // by speed-scaled time, so a higher speed reaches the start sooner.
            if (startMoveTime < 0)
            {
                startMoveTime = Time.time + delayTime;
                timeCount4StartMove = Time.time;
            }
            else
            {
                timeCount4StartMove += deltaTime;
            }

            if (timeCount4StartMove > startMoveTime)
            {
                // deltaTime becomes the overshoot past the start moment, so the audio is
                // positioned for the exact crossing point.
                deltaTime = timeCount4StartMove - startMoveTime;
                moving = true;
                // If the clip position (clock plus overshoot) is still within offsetTime, playback
                // is delayed by the remaining stage time divided by speed to turn it into real
                // seconds. For example, offset 2, clock 0 and overshoot 0.01 at speed 1 give
                // PlayDelayed(1.99). Otherwise the clip seeks ahead: clock 30 with offset 2 plays
                // from 28.01.
                if (offsetTime - (clipTimeCount + deltaTime) > 0)
                {
                    audioSource.time = 0;
                    audioSource.volume = 1;
                    audioSource.PlayDelayed((offsetTime - (clipTimeCount + deltaTime)) / stageSpeed);
                }
                else
                {
                    audioSource.time = -(offsetTime - (clipTimeCount + deltaTime));
                    audioSource.volume = 1f;
                    audioSource.Play();
                }
            }
            // Returns before the clock advances, so this frame only starts the audio.
            return;
        }

        clipTimeCount += deltaTime;
        UpdateProgress();

        if (waitEndAnim)
        {
            // While the end animation plays, the player is carried by the animation's player
            // anchor and the section only receives transition updates.
            stageController.transform.position = endAnim.playerParent.position;
            stageController.OnTransition(deltaTime, clipTimeCount);
        }
        else
        {
            UpdateController(deltaTime);
        }
        if (gameMode == GameMode.Normal && speedUpIndex < crownIDMap.Count && stageController != null && speedUpIndex != 2)
        {
            // Once the player is above the crown at speedUpIndex, the target speed rises by 0.1
            // and blends in over 8 seconds.
            if (crownTransfList[speedUpIndex].position.y < stageController.position.y)
            {
                UpdateStageSpeed(stageTargetSpeed + 0.1f, true);
                speedUpIndex++;
            }
        }
    }

    void UpdateController(float deltaTime)
    {
        if (stageController != null)
        {
            // A switch happens only when a later section exists and its start time has been
            // passed; the last section never switches.
            if (nowControllerIndex + 1 != controllers.Length && controllers[nowControllerIndex + 1].startTimePoint < clipTimeCount)
            {
                var die = false;
                // deltaBeforeNext is the share of this frame that falls before the next section. For
                // example, deltaTime 0.02 with the clock at 10.01 and the next start at 10.00
                // gives deltaBeforeNext 0.01. The remaining 0.01 is passed to the next section by the
                // recursive call below.
                var deltaBeforeNext = deltaTime - (clipTimeCount - controllers[nowControllerIndex + 1].startTimePoint);
                if (stageController.transition)
                {
                    stageController.OnTransition(deltaTime, clipTimeCount);
                }
                else
                {
                    //:因為關卡是逐個切換的，所以控制器在運作的時候會切換到下一個控制器，這個下一個控制器的時間就會重複進去，導致執行了兩次deltaTime。
                    //:所以計算有多少deltaTime是消耗在另外一個控制器上。OnUpdate會返回<是否>.
                    die = stageController.OnUpdate(deltaBeforeNext, clipTimeCount, auto);
                }
                //复活中途判断
                var ctReviveIndex = stageController.UpdateRevivePoint();
                // Speed state is only captured for a revive after at least one finished run.
                if (ctReviveIndex != -1 && isFinish > 0)
                {
                    reviveSpeed = stageSpeed;
                    reviveTargetSpeed = stageTargetSpeed;
                    reviveSpeedUpIndex = speedUpIndex;
                }
                if (die)
                {
                    // CanRevive is evaluated at the moment of death. Clearing stageController and
                    // disabling the component stops updates until a revive or restart calls
                    // Active.
                    Facade.Instance.OnPlayerDie(controllers[nowControllerIndex], CanRevive);
                    stageController = null;
                    enabled = false;
                }
                else
                {
                    // Finishes the current section, activates the next one at the current clock,
                    // and recurses with the rest of the frame's time. Several short sections can
                    // be crossed this way in a single frame.
                    stageController.OnStageFinish();
                    Active(controllers[++nowControllerIndex]);
                    UpdateController(deltaTime - deltaBeforeNext);
                }
            }
            else
            {
                var die = false;
                // Unlike the switching branch, this branch only checks revive points when the
                // section is not in a transition.
                if (stageController.transition)
                {
                    stageController.OnTransition(deltaTime, clipTimeCount);
                }
                else
                {
                    die = stageController.OnUpdate(deltaTime, clipTimeCount, auto);
                    //复活中途判断
                    var ctReviveIndex = stageController.UpdateRevivePoint();
                    if (ctReviveIndex != -1 && isFinish > 0)
                    {
                        reviveSpeed = stageSpeed;
                        reviveTargetSpeed = stageTargetSpeed;
                        reviveSpeedUpIndex = speedUpIndex;
                    }
                }
                if (die)
                {
                    Facade.Instance.OnPlayerDie(controllers[nowControllerIndex], CanRevive);
                    stageController = null;
                    enabled = false;
                }
            }
        }
    }


    /// <summary>
    /// Counts rotations started by SceneRotate; CanRotate and ShouldRestart compare it with the
    /// current section's rotatePoints.Length.
    /// </summary>
    int number = 0;
    public bool ShouldRestart
    {
        get
        {
            // True only when rotation times exist, the section has a ReStartPos, the clock has
            // passed its StartTime plus offsetTime, and every rotation point has been used.
            if (RotateStartTime.Count != 0 && controllers[nowControllerIndex].ReStartPos != null && clipTimeCount > controllers[nowControllerIndex].ReStartPos.StartTime + offsetTime && number == controllers[nowControllerIndex].rotatePoints.Length)
            {
                return true;
            }
            return false;
        }
    }

    public bool CanRotate
    {
        get
        {
            // The next rotation is due once the clock reaches that point's StartTime plus
            // offsetTime.
            if (RotateStartTime.Count != 0 && number < controllers[nowControllerIndex].rotatePoints.Length)
            {
                if (clipTimeCount >= controllers[nowControllerIndex].rotatePoints[number].StartTime + offsetTime)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
    }

    public bool CanRevive
    {
        get
        {
            // Uses the first section that has any revive points; reviving is allowed once the
            // clock passes its first point, or at any time after a finished run.
            var ctControllerIndex = -1;
            for (int i = 0; i != controllers.Length; i++)
            {
                if (controllers[i].reviveTimePoints.Length != 0)
                {
                    ctControllerIndex = i;
                    break;
                }
            }
            if (ctControllerIndex != -1 && clipTimeCount >= controllers[ctControllerIndex].reviveTimePoints[0])
            {
                return true;
            }
            else if (isFinish > 0)
            {
                return true;
            }
            return false;
        }
    }

    void ResetCrownOnRevive()
    {
        if (gameMode == GameMode.Normal)
        {
            // In Normal mode the first two revives re-enable collected crowns with Change(true),
            // and later ones with Change(false); other modes always pass true. In every case the
            // UI is told the crown is no longer held.
            if (reviveCount < 2)
            {
                foreach (var crown in gotCrownList)
                {
                    crown.gameObject.SetActive(true);
                    crown.Change(true);
                    EventHandler.ExecuteEvent<int, bool>("OnGotCrown", crownIDMap[crown], false);
                }
            }
            else
            {
                foreach (var crown in gotCrownList)
                {
                    crown.gameObject.SetActive(true);
                    crown.Change(false);
                    EventHandler.ExecuteEvent<int, bool>("OnGotCrown", crownIDMap[crown], false);
                }
            }
        }
        else
        {
            foreach (var crown in gotCrownList)
            {
                crown.gameObject.SetActive(true);
                crown.Change(true);
                EventHandler.ExecuteEvent<int, bool>("OnGotCrown", crownIDMap[crown], false);
            }
        }

        // Takes back only the crowns gained since the last clear; the list itself is not emptied
        // here.
        crown -= tmpCrown;
        tmpCrown = 0;
    }

    void ResetCupOnRevive()
    {
        foreach (var cup in gotCupList)
        {
            var index = cupIDMap[cup];
            // IDs 1 and 2 are swapped before reporting, matching GetCup, so the UI index of cup 1
            // is 2 and of cup 2 is 1.
            if (index == 2)
                index = 1;
            else if (index == 1)
                index = 2;

            EventHandler.ExecuteEvent<int, bool>("OnGotCup", index, false);
            cup.SetActive(true);
        }
        gotCupCount -= tmpCup;
        tmpCup = 0;
    }

    /// <summary>
    /// Rewinds to the latest usable revive point and restarts the delayed audio start. Clearing
    /// moving and setting startMoveTime to -1 makes Update redo the start sequence from the new
    /// clock.
    /// </summary>
    public void Revive()
    {
        size = mainCamera.orthographicSize;
        reviveCount++;
        Facade.Instance.UpdateStageCombo(0);
        moving = false;
        startMoveTime = -1;
        nowControllerIndex = -1;
        float newTime = 0;
        // Speed and pitch drop to 1 at once, then only the target and speed-up index are restored
        // from the snapshot. A later Continue snaps to that target if it differs.
        UpdateStageSpeed(1f, false);
        stageTargetSpeed = reviveTargetSpeed;
        speedUpIndex = reviveSpeedUpIndex;

        //逐个检测是哪一块控制器，然后判断复活点
        for (int i = controllers.Length - 1; i > -1; i--)
        {
            // A point matches only if the clock is past it and it is the section's
            // targetReviveIndex minus one. Sections are searched from last to first, and so are
            // their points.
            for (int j = controllers[i].reviveTimePoints.Length - 1; j > -1; j--)
            {
                //满足时间点条件
                if (clipTimeCount > controllers[i].reviveTimePoints[j] && controllers[i].targetReviveIndex - 1 == j)
                {
                    controllers[i].OnRevive(j);
                    nowControllerIndex = i;
                    newTime = controllers[i].reviveTimePoints[j];
                    break;
                }
            }
            if (nowControllerIndex == i)
            {
                // Later sections that had already started are reset with -1 so they replay from
                // scratch.
                for (int k = i + 1; k < controllers.Length; k++)
                {
                    if (clipTimeCount > controllers[k].startTimePoint)
                    {
                        controllers[k].OnRevive(-1);
                    }
                }
                break;
            }
        }
        //如果没有符合的时间点就直接回第一阶段
        if (nowControllerIndex == -1)
        {
            nowControllerIndex = 0;
            controllers[0].OnRevive(-1);
            newTime = 0;
        }
        clipTimeCount = newTime;
        audioSource.Stop();
        Active(controllers[nowControllerIndex]);
        UpdateProgress();
        RestartScene();
        ResetCrownOnRevive();
        ResetCupOnRevive();
    }

    public void RotateRestart()
    {
        number = 0;
        StartAngle = 0;
        angle = 45;
        dtime = 0;
        shouldrotate = false;
    }

    /// <summary>
    /// Starts the next endless round: isFinish rises, and the first round turns every section to
    /// endless mode and keeps the normal score. The clock rewinds to 0, every section is reset and
    /// crowns are hidden. Cups with IDs 0 and 2 appear in round 1, ID 1 in round 2, and none later.
    /// Update is held by waitEndlessAnim.
    /// </summary>
    public void ResetStage4Endless()
    {
        isFinish++;
        if (isFinish == 1)
        {
            foreach (var controller in controllers)
            {
                controller.Change2Endless(true);
            }
            Facade.Instance.ChangeStars4EndlessMode();
            normalScore = score;
        }
        reviveCount = 0;
        startMoveTime = -1;
        clipTimeCount = 0;
        audioSource.Stop();
        nowControllerIndex = 0;
        ClearTmpCrownAndCup();
        for (int i = controllers.Length - 1; i != -1; i--)
        {
            controllers[i].ResetTmpScore();
            controllers[i].OnRevive(-1);
            if (isFinish != 0)
            {
                foreach (var diamond in controllers[i].diamonds)
                {
                    diamond.gameObject.SetActive(false);
                }
            }
            else
            {
                foreach (var diamond in controllers[i].diamonds)
                {
                    diamond.gameObject.SetActive(true);
                }
            }
            foreach (var cup in controllers[i].cupList)
            {
                if (isFinish == 1)
                {
                    if (cupIDMap[cup] == 0 || cupIDMap[cup] == 2)
                        cup.SetActive(true);
                    else
                        cup.SetActive(false);
                }
                else if (isFinish == 2)
                {
                    if (cupIDMap[cup] == 1)
                        cup.SetActive(true);
                    else
                        cup.SetActive(false);
                }
                else
                {
                    cup.SetActive(false);
                }
            }
            foreach (var crown in controllers[i].crowns)
            {
                crown.gameObject.SetActive(false);
            }
        }
        moving = false;
        endAnim.gameObject.SetActive(false);
        if (isFinish > 0)
        {
            // Each round raises the speed by 0.1 at once and records it as the revive baseline.
            UpdateStageSpeed(stageTargetSpeed + 0.1f, false);
            reviveSpeed = stageSpeed;
            reviveTargetSpeed = stageTargetSpeed;
        }
        speedUpIndex = 0;
        reviveSpeedUpIndex = 0;

        waitEndlessAnim = true;
        Active(controllers[nowControllerIndex]);
    }

    /// <summary>
    /// Returns to a fresh normal run: speeds, counters, endless flags and collected items are
    /// reset, every diamond and crown is shown, cups are hidden and the first section is activated
    /// at clock 0.
    /// </summary>
    public void RestartStage()
    {
        reviveSpeed = 1;
        reviveTargetSpeed = 1;
        speedUpIndex = 2;
        reviveSpeedUpIndex = 2;
        normalScore = 0;
        gotCupCount = 0;
        UpdateStageSpeed(1f, false);
        EventHandler.ExecuteEvent("ShowCrownProgress");
        RotateRestart();
        isFinish = 0;
        Facade.Instance.ResetStars();
        foreach (var controller in controllers)
        {
            controller.Change2Endless(false);
        }
        Facade.Instance.UpdateStageCombo(0);
        moving = false;
        reviveCount = 0;
        startMoveTime = -1;
        clipTimeCount = 0;
        ClearTmpCrownAndCup();
        finalRewardDiamond = 0;
        audioSource.Stop();
        // Every section is reset, including those past nowControllerIndex: an endless round hid
        // their crowns and diamonds.
        for (int i = controllers.Length - 1; i != -1; i--)
        {
            controllers[i].OnRevive(-1);
            foreach (var diamond in controllers[i].diamonds)
            {
                diamond.gameObject.SetActive(true);
            }
            foreach (var cup in controllers[i].cupList)
            {
                cup.SetActive(false);
            }
            foreach (var crown in controllers[i].crowns)
            {
                crown.gameObject.SetActive(true);
            }
        }
        Facade.Instance.UpdateStagePanelProgress(0);
        diamond = 0;
        Facade.Instance.UpdateStagePanelScore(0);
        crown = 0;
        nowControllerIndex = 0;
        Active(controllers[nowControllerIndex]);
        if (controllers[nowControllerIndex] is BreakLineStageController)
        {
            if (startButton != null)
            {
                startButton.position = controllers[nowControllerIndex].position;
            }
            if (startButton != null)
            {
                startButton.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// ContextMenu makes this callable from the component's Inspector menu; PlayerPrefs.DeleteAll
    /// removes every stored key for the application.
    /// </summary>
    [ContextMenu("DeleteAllSaveData")]
    public void DeleteAllSaveData()
    {
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// Because enabled is toggled on start, death, pause and the end of a run, these two handlers
    /// show and hide the listener panel and start and stop FPS recording at those moments. Both do
    /// nothing when no Facade exists.
    /// </summary>
    void OnDisable()
    {
        if (Facade.Instance)
        {
            Facade.Instance.SetStagePlayerListenerPanel(false);
            EventHandler.ExecuteEvent("EndRecordFPS");
        }
    }

    void OnEnable()
    {
        if (Facade.Instance)
        {
            Facade.Instance.SetStagePlayerListenerPanel(true);
            EventHandler.ExecuteEvent("StartRecordFPS");
        }
    }

    float finalInput;
    /// <summary>
    /// Count of finished runs: 0 during the first normal run. It selects the progress formula,
    /// which cups appear, and whether revive snapshots are taken.
    /// </summary>
    public int isFinish;
    /// <summary>
    /// Input is forwarded only while moving, so input during the start delay reaches no section.
    /// </summary>
    public void HandleInput()
    {
        finalInput = Time.time;
        if (stageController != null && moving)
            stageController.HandleInput();
    }

    public void HandleInputEnd()
    {
        if (stageController != null && moving)
            stageController.HandleInputEnd();
    }

    /// <summary>
    /// Order matters: the back-reference is set before OnActive receives the current clock, and the
    /// camera is updated last.
    /// </summary>
    public void Active(StageController sc)
    {
        stageController = sc;
        stageController.stageManager = this;
        stageController.OnActive(clipTimeCount);
        stageController.UpdateCamera();
    }



    /// <summary>
    /// With transition set, UpdateController calls OnTransition instead of OnUpdate, and
    /// stageTransitionFinish reads false.
    /// </summary>
    public void StartTransition()
    {
        stageController.transition = true;
        Facade.Instance.ShowStageTransitionPanel();
    }



    public void SceneRotate(int t, float time)
    {
        number++;
        // The int overload of Random.Range returns 0 or 1, which becomes a direction of 1 or -1.
        xzfdirecation = UnityEngine.Random.Range(0, 2);
        xzfdirecation = xzfdirecation == 1 ? 1 : -1;
        times = time;
        endtime = Time.time + time;
        shouldrotate = true;
    }


    /// <summary>
    /// Items gathered since the last ClearTmpCrownAndCup; revive re-enables them.
    /// </summary>
    public List<GameObject> gotCupList = new List<GameObject>();
    public List<Crown> gotCrownList = new List<Crown>();

    /// <summary>
    /// Records the cup both in the permanent count and in the temporary count that a revive can
    /// undo, then reports the swapped UI index.
    /// </summary>
    public void GetCup(Cup cup)
    {
        gotCupCount++;
        tmpCup++;
        gotCupList.Add(cup.gameObject);
        var index = cupIDMap[cup.gameObject];
        if (index == 2)
            index = 1;
        else if (index == 1)
            index = 2;
        EventHandler.ExecuteEvent<int, bool>("OnGotCup", index, true);
    }

    public void GetCrown(Crown target)
    {
        crown++;
        tmpCrown++;
        gotCrownList.Add(target);
        EventHandler.ExecuteEvent<int, bool>("OnGotCrown", crownIDMap[target], true);
    }

    /// <summary>
    /// After this, a revive no longer restores or subtracts the items gathered before it.
    /// </summary>
    public void ClearTmpCrownAndCup()
    {
        tmpCrown = 0;
        tmpCup = 0;
        gotCrownList.Clear();
        gotCupList.Clear();
    }

    /// <summary>
    /// Audio is only paused once the clock has started; before that the delayed start in Update has
    /// not yet been resumed.
    /// </summary>
    public void Pasue()
    {
        enabled = false;
        if (clipTimeCount > 0)
            audioSource.Pause();
    }

    /// <summary>
    /// Any smooth speed change still in progress is finished at once, by jumping to the target.
    /// </summary>
    public void Continue()
    {
        enabled = true;
        CheckMuteState();
        if (stageTargetSpeed != stageSpeed)
            UpdateStageSpeed(stageTargetSpeed, false);
        if (clipTimeCount > 0)
            audioSource.Play();
    }
}
