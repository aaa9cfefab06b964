/*
 * Base behaviour for one stage section: Generate reads a stage XML element into timing arrays and
 * spawns diamonds, crowns, taps and an optional transition door, and Initialize links those
 * pickups, cups and the restart point back to this controller. Subclasses supply input handling,
 * the per-frame update, the camera and the record position. During play OnActive readies the
 * section, UpdateRevivePoint advances checkpoints as the object climbs, ScoreUp collects the
 * points earned since the last checkpoint in tmpScore, and OnRevive takes those points back off
 * the panel score.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

public abstract class StageController : MonoBehaviour
{
    protected Transform transitionDoor;

    /// <summary>
    /// Static, so each prefab is loaded from Resources once, on first need in Generate, and shared
    /// by every controller.
    /// </summary>
    protected static Diamond s_pfbDiamond;
    protected static Crown s_pfbCrown;
    protected static GameObject s_pfbTransitionDoor;
    protected static GameObject s_pfbTap;
    public float[] inputTimePoints;
    /// <summary>
    /// Seconds spent in the current transition; OnTransition adds to it and setting transition
    /// clears it.
    /// </summary>
    protected float timeCount4Transition;
    protected const float delayEndAnimTime = 2;
    [SerializeField]
    protected bool endAnimIsPlaying;
    public bool finalController;
    [HideInInspector]
    public GameObject skinGO;

    /// <summary>
    /// OnRevive sets it back to zero.
    /// </summary>
    protected int inputIndex;

    public GameObject[] tabArray;
    [HideInInspector]
    public StageManager stageManager;
    [SerializeField]
    bool m_Transition;

    public float startTimePoint;
    public Vector2 position;
    public Crown[] crowns;

    public Diamond[] diamonds;

    public RotatePoint[] rotatePoints;

    public GameObject[] cupList;

    public ReStart ReStartPos;

    public int controllerIndex;

    /// <summary>
    /// Filled by Generate; UpdateRevivePoint checks these one at a time, in array order.
    /// </summary>
    public Vector2[] revivePosition;
    public float[] reviveTimePoints;

    /// <summary>
    /// Points earned since the last checkpoint or revival; UpdateRevivePoint, OnRevive and
    /// ResetTmpScore clear it.
    /// </summary>
    [SerializeField]
    protected int tmpScore;

    static string tagRevive = "Revive";

    [SerializeField]
    public int targetReviveIndex;
    public abstract void HandleInput();
    public abstract bool OnUpdate(float deltaTime, float clipTime = 0, bool auto = false);
    public abstract Vector2 recordPosition { get; }
    public abstract void UpdateCamera();
    /// <summary>
    /// Clears transition and its timer, lets the crowns react again and restarts the skin when one
    /// is set; clipTimeCount is not used here.
    /// </summary>
    public virtual void OnActive(float clipTimeCount)
    {
        transition = false;
        if (crowns != null)
        {
            foreach (var item in crowns)
            {
                item.enabled = true;
            }
        }
        endAnimIsPlaying = false;
        if (skinGO != null)
        {
            skinGO.SetActive(false);
            StartCoroutine(TaskActivePlayer());
        }

    }

    /// <summary>
    /// Waits one frame before showing the skin again, so its components get OnDisable and then
    /// OnEnable.
    /// </summary>
    IEnumerator TaskActivePlayer()
    {
        yield return null;
        skinGO.SetActive(true);
    }

    public virtual void OnStageColorChange(StageColorConfig.Data data)
    {

    }
    /// <summary>
    /// Expects the first child of rootNode to hold seven children in fixed order: input times,
    /// diamonds, crowns, revive positions, revive times, taps and the door. Each position child
    /// carries x and y attributes read with the invariant culture.
    /// </summary>
    public virtual void Generate(XmlElement rootNode)
    {
        startTimePoint = float.Parse(rootNode.GetAttribute("START_TIME_POINT"), CultureInfo.InvariantCulture);
        XmlNodeList triggerChildNodes = rootNode.ChildNodes.Item(0).ChildNodes;
        {//input
            string txtpoints = triggerChildNodes.Item(0).InnerText;
            // RemoveEmptyEntries drops doubled or trailing tabs, so the array holds one value per
            // number.
            string[] points = txtpoints.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
            inputTimePoints = new float[points.Length];
            for (int i = 0; i != points.Length; i++)
            {
                // The data is written with dots, so it is read with the invariant culture
                // whatever the phone's locale.
                inputTimePoints[i] = float.Parse(points[i], CultureInfo.InvariantCulture);
            }
        }
        if (s_pfbDiamond == null)
        {
            s_pfbDiamond = Resources.Load<Diamond>("Diamond");
        }
        {//diamonds
            XmlNodeList childNodes = triggerChildNodes.Item(1).ChildNodes;
            diamonds = new Diamond[childNodes.Count];
            for (int i = 0; i != childNodes.Count; i++)
            {
                XmlElement position = childNodes.Item(i) as XmlElement;
                Vector2 v = new Vector2(float.Parse(position.GetAttribute("x"), CultureInfo.InvariantCulture), float.Parse(position.GetAttribute("y"), CultureInfo.InvariantCulture));
                diamonds[i] = Instantiate(s_pfbDiamond, v, Quaternion.identity);
            }
        }
        if (s_pfbCrown == null)
        {
            s_pfbCrown = Resources.Load<Crown>("Crown");
        }
        {//crowns
            XmlNodeList childNodes = triggerChildNodes.Item(2).ChildNodes;
            crowns = new Crown[childNodes.Count];
            for (int i = 0; i != childNodes.Count; i++)
            {

                XmlElement position = childNodes.Item(i) as XmlElement;
                Vector2 v = new Vector2(float.Parse(position.GetAttribute("x"), CultureInfo.InvariantCulture), float.Parse(position.GetAttribute("y"), CultureInfo.InvariantCulture));
                crowns[i] = Instantiate(s_pfbCrown, v, Quaternion.identity);
                // Crowns start disabled; OnActive enables them when this stage becomes active.
                crowns[i].enabled = false;
            }
        }
        {//revivePosition
            XmlNodeList childNodes = triggerChildNodes.Item(3).ChildNodes;
            revivePosition = new Vector2[childNodes.Count];
            for (int i = 0; i != childNodes.Count; i++)
            {
                XmlElement position = childNodes.Item(i) as XmlElement;
                revivePosition[i] = new Vector2(float.Parse(position.GetAttribute("x"), CultureInfo.InvariantCulture), float.Parse(position.GetAttribute("y"), CultureInfo.InvariantCulture));
            }
        }
        {//reviveTimePoints
            XmlNodeList childNodes = triggerChildNodes.Item(4).ChildNodes;
            reviveTimePoints = new float[childNodes.Count];
            for (int i = 0; i != childNodes.Count; i++)
            {
                XmlElement position = childNodes.Item(i) as XmlElement;
                // Each revive time is read from the p attribute of its child.
                reviveTimePoints[i] = float.Parse(position.GetAttribute("p"), CultureInfo.InvariantCulture);
            }
        }

        if (s_pfbTap == null)
        {
            s_pfbTap = Resources.Load<GameObject>("pfb_Tap");
        }
        {//allTaps
            XmlNodeList childNodes = triggerChildNodes.Item(5).ChildNodes;
            tabArray = new GameObject[childNodes.Count];
            for (int i = 0; i != tabArray.Length; i++)
            {
                XmlElement position = childNodes.Item(i) as XmlElement;
                Vector2 v = new Vector2(float.Parse(position.GetAttribute("x"), CultureInfo.InvariantCulture), float.Parse(position.GetAttribute("y"), CultureInfo.InvariantCulture));
                tabArray[i] = Instantiate(s_pfbTap, v, Quaternion.identity);
                // Each tap object takes its name from the i attribute.
                tabArray[i].name = position.GetAttribute("i");
            }
        }
        {//doors

            XmlElement door = triggerChildNodes.Item(6) as XmlElement;
            // An f value of "0" marks the last section, which gets no door; any other value, or no
            // attribute, needs x, y, ez, sx and sy on the door element.
            finalController = door.GetAttribute("f") == "0";

            if (!finalController)
            {
                Vector2 v1 = new Vector2(float.Parse(door.GetAttribute("x"), CultureInfo.InvariantCulture), float.Parse(door.GetAttribute("y"), CultureInfo.InvariantCulture));
                // The door turns only about z and scales only in x and y, keeping z scale at 1.
                Vector3 eulerAngle = new Vector3(0, 0, float.Parse(door.GetAttribute("ez"), CultureInfo.InvariantCulture));
                Vector3 scale = new Vector3(
                        float.Parse(door.GetAttribute("sx"), CultureInfo.InvariantCulture), float.Parse(door.GetAttribute("sy"), CultureInfo.InvariantCulture),
                        1);
                if (s_pfbTransitionDoor == null)
                {
                    s_pfbTransitionDoor = Resources.Load<GameObject>("pfb_TransitionDoor");
                }
                transitionDoor = Instantiate(s_pfbTransitionDoor).transform;
                transitionDoor.position = v1;
                transitionDoor.localEulerAngles = eulerAngle;
                transitionDoor.localScale = scale;
            }
        }
    }

    public virtual void HandleInputEnd()
    {

    }
    public virtual void OnTransition(float deltaTime, float clipTime)
    {
        // Subclasses extend this; the base only times the transition.
        timeCount4Transition += deltaTime;
    }

    public bool transition
    {
        get => m_Transition;
        // Setting the flag either way restarts timeCount4Transition from zero.
        set
        {
            m_Transition = value;
            timeCount4Transition = 0;
        }
    }

    public virtual void Change2Endless(bool b)
    {

    }
    /// <summary>
    /// Readies the stage for a retry: shows the skin and every hidden tap, and takes the points in
    /// tmpScore back off the panel score.
    /// </summary>
    public virtual void OnRevive(int index)
    {
        transition = false;
        skinGO.SetActive(true);
        if (tabArray != null)
            foreach (var item in tabArray)
            {
                if (!item.activeSelf)
                    item.SetActive(true);
            }
        // With stageManager.score 120 and tmpScore 30, the panel is set to 90.
        Facade.Instance.UpdateStagePanelScore(stageManager.score - tmpScore);
        // An index of -1 means no checkpoint was passed, so the target is the first revive point;
        // otherwise it is the one after the revived point, so index 1 gives 2.
        if (index == -1)
        {
            targetReviveIndex = 0;
        }
        else
        {
            targetReviveIndex = index + 1;
        }
        inputIndex = 0;
        tmpScore = 0;
    }

    public void ResetTmpScore()
    {
        tmpScore = 0;
    }


    public virtual void OnStageFinish()
    {
        transition = false;
        // Unlike OnActive, this loop has no null check, so crowns must be set by Generate or the
        // inspector.
        foreach (var item in crowns)
        {
            item.enabled = false;
        }
        Facade.Instance.OnStageTransitionFinish();
    }

    /// <summary>
    /// 返回索引
    /// </summary>
    /// <returns>返回-1为忽略，返回索引为使用该索引,运行时会自动累增targetReviveIndex</returns>
    public virtual int UpdateRevivePoint()
    {
        // Once every point is passed nothing is checked; otherwise the transform's y, not the
        // position field, is compared with the next point. Points at y 10 and 20, target 0 and y
        // 12 give target 1, clear tmpScore, call ClearTmpCrownAndCup and return 0. At most one
        // point is passed per call.
        if (targetReviveIndex != revivePosition.Length)
            if (transform.position.y >= revivePosition[targetReviveIndex].y)
            {
                targetReviveIndex++;
                tmpScore = 0;
                stageManager.ClearTmpCrownAndCup();
                return targetReviveIndex - 1;
            }
        return -1;
    }

    public void ScoreUp(int value, Vector2 showPosition, Quaternion rotation, ScoreHintType type)
    {
        // Scales by the stage speed and truncates toward zero: 10 at speed 1.5 gives 15, and at
        // 1.25 gives 12.
        value = (int)(value * StageManager.stageTargetSpeed);
        Facade.Instance.GetScore(value, showPosition, rotation, type);
        // The scaled value, the one passed to GetScore, is stored, so OnRevive takes off exactly
        // that.
        tmpScore += value;
    }
    /// <summary>
    /// An instance field, so each controller loads the cup prefab on its first Initialize.
    /// </summary>
    GameObject pfbCup;
    /// <summary>
    /// Points every crown, diamond, rotate point and the restart point at this controller through
    /// sc, and spawns one cup at each crown's position, stored under the crown's index in cupList;
    /// null arrays are skipped.
    /// </summary>
    public virtual void Initialize(int controllerIndex)
    {
        this.controllerIndex = controllerIndex;

        if (pfbCup == null)
        {
            pfbCup = Resources.Load<GameObject>("pfb_Cup");
        }
        if (crowns != null)
        {
            cupList = new GameObject[crowns.Length];
            int i = 0;
            foreach (var item in crowns)
            {
                cupList[i] = Instantiate(pfbCup, item.transform.position, Quaternion.identity);
                cupList[i].GetComponent<Cup>().sc = this;
                item.sc = this;
                // Crowns stay disabled until OnActive.
                item.enabled = false;
                i++;
            }
        }

        if (diamonds != null)
        {
            foreach (var item in diamonds)
            {
                item.sc = this;
            }
        }

        if (rotatePoints != null)
        {
            foreach (var item in rotatePoints)
            {
                item.sc = this;
            }
        }

        if (ReStartPos != null)
        {
            ReStartPos.sc = this;
        }
    }
}
