/*
 * Runs a stage in which a marker moves in a straight line and mirrors its heading on each input;
 * each input is scored by how close the marker is to the first untouched beat point in range.
 * Generate builds the stage from an XML element: start position, speed, heading, beat points,
 * revive angles, a path mesh, a line mesh and trigger edge colliders. Initialize then records the
 * restart state and assigns beat-point sprites. Each frame, OnUpdate or OnTransition sets the
 * shared line material's cutoff from the clip time and moves through UpdateStage, whose raycast
 * starts the stage transition on a StageTransition hit. HandleInput scores the input and settles
 * the end-of-stage bonus once; OnRevive restores position, heading and point state.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

public class SnakeStageController : StageController
{
    /// <summary>
    /// Degrees, indexed in step with revivePosition; OnRevive(index) reads both arrays at the same
    /// index.
    /// </summary>
    public int[] reviveAngle;

    /// <summary>
    /// Unit heading rebuilt from angle by UpdateMoveAngle; the dx/dy values read in Generate are
    /// replaced once OnActive runs.
    /// </summary>
    public Vector2 moveDir;
    public int angle;
    public float moveSpeed;
    private LayerMask raycastLayerMask;



    private Transform mTransf, camTransf;
    public SnakeBeatPoint[] pathPoints;
    public int inputCount;
    public Vector3 cameraOffset = new Vector3(0, 0, -10);
    public bool lookAtMoveDir;
    private Vector2 startPosition;
    private int startAngle;
    /// <summary>
    /// A one-slot buffer, so RaycastNonAlloc reports only the first hit and allocates nothing per
    /// frame.
    /// </summary>
    private RaycastHit2D[] hit2D = new RaycastHit2D[1];
    /// <summary>
    /// Returns the logical position that Move advances, not the transform's position.
    /// </summary>
    public override Vector2 recordPosition
    {
        get { return position; }
    }

    public override void Change2Endless(bool b)
    {
        // Passes the endless flag to every beat point.
        foreach (var s in pathPoints)
        {
            s.Change2Endless(b);
        }
    }
    /// <summary>
    /// Ensures the end bonus is added at most once per attempt; OnRevive sets it back to true.
    /// </summary>
    private bool checkFinalScore = true;
    /// <summary>
    /// The shader property ID is looked up once and shared by every instance.
    /// </summary>
    private static int k_cutoffID;
    private static bool k_cutoffIDInit;
    /// <summary>
    /// Assets shared by all instances, loaded the first time a method needs them.
    /// </summary>
    static GameObject s_pfbSnakeBeatPoint = null;
    static Material lineMaterial = null;
    static Material s_snakePathMaterial = null;
    static GameObject s_startPoint = null;
    private static Dictionary<string, int> ks;

    /// <summary>
    /// Clip-time span over which the line cutoff runs from 0 to 1. For example, startTimePoint 10,
    /// clipLen 5 and clipTime 12.7 give (12.7 - 0.2 - 10) / 5 = 0.5.
    /// </summary>
    public float clipLen;

    public override void Initialize(int controllerIndex)
    {
        base.Initialize(controllerIndex);
        lookAtMoveDir = true;
        // Stores the position and angle current at this call as the restart point for
        // OnRevive(-1).
        startPosition = position;
        startAngle = angle;

        if (!k_cutoffIDInit)
        {
            k_cutoffIDInit = true;
            k_cutoffID = Shader.PropertyToID("_Cutoff");
        }
        // Loaded here only when Facade exists; Generate loads the same material if it is still
        // null.
        if (lineMaterial == null && Facade.Instance != null)
        {
            lineMaterial = Facade.Instance.ResourcesLoad<Material>("mat_SnakekStage_Line");
        }

        // Points alternate sprIndex 0, 1, 0, 1…; on the final controller the last point gets +2,
        // giving 2 or 3.
        bool evenPoint = true;
        foreach (SnakeBeatPoint s in pathPoints)
        {
            s.sprIndex = evenPoint ? 0 : 1;
            evenPoint = !evenPoint;
        }
        if (finalController)
        {
            pathPoints[pathPoints.Length - 1].sprIndex += 2;
        }
    }

    void UpdateMoveAngle(int newAngle)
    {
        angle = newAngle;
        Quaternion q;
        q = Quaternion.Euler(0, 0, angle);
        // mTransf is set in OnActive, so earlier calls change only moveDir, not the rotation.
        if (lookAtMoveDir && mTransf != null)
        {
            mTransf.rotation = q;
        }
        // A positive z angle rotates up counter-clockwise; for example, angle 45 gives moveDir ≈
        // (-0.707, 0.707).
        moveDir = q * Vector2.up;
    }

    public void Turn()
    {
        // Negating the angle mirrors the heading about the vertical: 45 becomes -45, so moveDir.x
        // flips sign while y is unchanged.
        UpdateMoveAngle(-angle);     //改变移动角度
    }

    public override void OnTransition(float deltaTime, float clipTime)
    {
        // The line keeps drawing during the transition; the final controller then rises straight
        // up, and once base's timeCount4Transition passes 1 it plays the end animation a single
        // time.
        float pross = (clipTime - 0.2f - startTimePoint) / clipLen;
        UpdateLineMaterial(pross);
        base.OnTransition(deltaTime, clipTime);
        if (finalController && !endAnimIsPlaying)
        {
            MoveUP(deltaTime);
            mTransf.position = position;
            transform.up = Vector3.up;
            UpdateCamera();
            if (timeCount4Transition > 1f)
            {
                endAnimIsPlaying = true;
                stageManager.PlayEndAnim(position);
            }
        }
    }

    public void MoveUP(float deltaTime)
    {
        var s = moveSpeed * deltaTime;
        // Ignores moveDir and angle entirely.
        position += Vector2.up * s;
    }

    /// <summary>
    /// Returns true only when a collider that is not a transition blocks the step; the logical
    /// position then does not advance. The other two outcomes return false.
    /// </summary>
    public bool Move(float deltaTime)
    {
        float s = moveSpeed * deltaTime;
        Vector2 newPosition = position + moveDir * s;       //即将移动到的位置
        // The ray is exactly one step long, so only colliders within this frame's movement are
        // found, on the layer set in OnActive.
        int num = Physics2D.RaycastNonAlloc(position, moveDir, hit2D, s, raycastLayerMask);   //检测是否有碰撞
        if (num != 0)
        {
            // On reaching the transition, the marker snaps to the hit point, the bonus is settled
            // and the stage manager begins the transition.
            if (hit2D[0].transform.CompareTag("StageTransition"))
            {
                transition = true;
                CheckFinalScore();
                stageManager.StartTransition();
                position = hit2D[0].point;                      //移动到碰撞位置
                if (mTransf != null)
                {
                    mTransf.position = hit2D[0].point;
                }
                return false;
            }
            else
            {
                newPosition = hit2D[0].point;
                if (mTransf != null)
                {
                    mTransf.position = position;
                }
                return true;
            }
        }
        else
        {
            position = newPosition;
            if (mTransf != null)
            {
                mTransf.position = position;        //让它跟踪逻辑位置
            }
            return false;
        }
    }

    public override void UpdateCamera()
    {
        // Follows the transform rather than the logical position; camTransf is assigned only in
        // OnActive when a main camera exists.
        Vector3 pos = transform.position;
        pos += cameraOffset;
        camTransf.position = pos;
    }

    public override void OnActive(float clipTimeCount)
    {
        base.OnActive(clipTimeCount);
        mTransf = transform;
        mTransf.position = position;
        UpdateMoveAngle(angle);
        Camera cam = Camera.main;
        if (cam)
        {
            camTransf = cam.transform;
            camTransf.localEulerAngles = new Vector3(0, 0, 0);
        }
        inputCount = 0;
        // The raycast mask is assigned only here, so Move depends on OnActive having run.
        raycastLayerMask = LayerMask.GetMask("SnakeStage");
        // Sets the line cutoff at activation with the same formula used per frame, so the line
        // matches the clip time at once.
        float pross = (clipTimeCount - 0.2f - startTimePoint) / clipLen;
        UpdateLineMaterial(pross);
    }

    public override void HandleInput()
    {
        if (transition)
        {
            return;             //如果处于等待结束时设备自动转弯则不进入此方法
        }
        int count = pathPoints.Length;
        // Every input counts and turns, even with no point in range; the input count feeds
        // CheckFinalScore.
        inputCount++;
        Turn();
        float dis = 0;
        // Only the first untouched point whose squared distance is inside its squared radius is
        // scored; the method returns right after it.
        for (int i = 0; i != count; i++)
        {
            var p = pathPoints[i];
            dis = Vector2.SqrMagnitude(p.position - position);
            if (!p.flag && dis < p.sqrR)
            {
                p.OnTigger();
                if (finalController && i == count - 1)          //操作到了过场点，标记，等待结束时转弯后过场
                {
                    transition = true;
                }
                if (i == count - 1)
                {
                    CheckFinalScore();
                }
                p.flag = true;
                float sqt = Mathf.Sqrt(dis);
                // Distance as a fraction of the point's radius; thresholds 0.1, 0.2, 0.3 and 0.4
                // give PERFECT, GREAT, NOT_BAD, 4 points, or 2 points. For example, r 1 and
                // distance 0.15 give GREAT.
                var pDis = sqt / p.r;
                int score = 0;
                ScoreHintType hintType = ScoreHintType.NORMAL;
                if (pDis < 0.1f)
                {
                    Facade.Instance.UpdateStageCombo(stageManager.combo + 1);
                    // Uses stageManager.combo as read after the update call, clamped to 20. For
                    // example, a combo of 5 scores 10 + 4 * 2 = 18; the top is 10 + 19 * 2 = 48.
                    score = 10 + ((stageManager.combo > 20 ? 20 : stageManager.combo) - 1) * 2;
                    Facade.Instance.ShowSnakeTouchAnim(position, stageManager.isFinish > 0);
                    EventHandler.ExecuteEvent(skinGO, "SkinPerfect");
                    hintType = ScoreHintType.PERFECT;
                }
                else if (pDis < 0.2f)
                {
                    Facade.Instance.UpdateStageCombo(stageManager.combo + 1);
                    // Same combo bonus as PERFECT but based at 8, so the top is 46.
                    score = 8 + ((stageManager.combo > 20 ? 20 : stageManager.combo) - 1) * 2; ;
                    Facade.Instance.ShowSnakeTouchAnim(position, stageManager.isFinish > 0);
                    EventHandler.ExecuteEvent(skinGO, "SkinPerfect");
                    hintType = ScoreHintType.GREAT;
                }
                else if (pDis < 0.3f)
                {
                    // Below GREAT the combo resets to zero.
                    score = 6;
                    hintType = ScoreHintType.NOT_BAD;
                    Facade.Instance.UpdateStageCombo(0);
                }
                else if (pDis < 0.4f)
                {
                    score = 4;
                    Facade.Instance.UpdateStageCombo(0);
                }
                else
                {
                    score = 2;
                    Facade.Instance.UpdateStageCombo(0);
                }
                // Only the NORMAL and GREAT outcomes hide the point's sprite and vibrate; PERFECT
                // and NOT_BAD leave it lit.
                if (hintType == ScoreHintType.NORMAL || hintType == ScoreHintType.GREAT)
                {
                    p.sr.enabled = false;       //关上灯
                    Vibration.Vibrate(15);
                }
                // The popup appears one heading unit past the point, tilted 10 degrees by the sign
                // of moveDir.x.
                ScoreUp(score, p.position + moveDir, Quaternion.Euler(0, 0, 10 * (moveDir.x > 0 ? 1 : -1)), hintType);
                return;
            }
        }
        // A final controller that passes above the last point without scoring it still ends the
        // stage and settles the bonus.
        if (finalController && position.y > pathPoints[count - 1].position.y)
        {
            transition = true;
            CheckFinalScore();
        }
    }

    private void UpdateLineMaterial(float prossage)
    {
        if (lineMaterial != null)
        {
            lineMaterial.SetFloat(k_cutoffID, prossage);
        }
    }

    public override bool OnUpdate(float deltaTime, float clipTime, bool auto)
    {
        float pross = (clipTime - 0.2f - startTimePoint) / clipLen;
        UpdateLineMaterial(pross);
        // In auto play, when the clip has passed the next scheduled input, the frame is split: the
        // marker moves up to the input time, the input is applied, then it moves the rest. For
        // example, deltaTime 0.05, clipTime 3.02 and an input at 3.00 give d0 0.03, then 0.02. At
        // most one input is handled per frame.
        if (auto && inputIndex < inputTimePoints.Length && clipTime > inputTimePoints[inputIndex])       //自动游戏
        {
            float d0 = deltaTime - clipTime + inputTimePoints[inputIndex];
            bool blocked = UpdateStage(d0);
            if (blocked)
            {
                // If the first part of the step is blocked, the input is not applied and
                // inputIndex does not advance.
                return blocked;
            }
            HandleInput();
            inputIndex++;
            return UpdateStage(deltaTime - d0);
        }
        bool re = UpdateStage(deltaTime);
        // Rising 0.2 above the last point marks the transition without settling the bonus here.
        if (finalController && position.y - pathPoints[pathPoints.Length - 1].position.y > 0.2)
        {
            transition = true;
        }
        return re;
    }

    private void CheckFinalScore()
    {
        if (checkFinalScore)
        {
            Debug.LogWarning("CheckFinalScore");
            // Inputs equal to points - 1 earn 100; otherwise the bonus is 100 divided by the miss,
            // in integer division. For example, 10 points and 7 inputs give 100 / 2 = 50, and a
            // miss of 3 gives 33.
            var _score = inputCount == pathPoints.Length - 1 ? 100 : 100 / Mathf.Abs(inputCount - (pathPoints.Length - 1));
            checkFinalScore = false;
            Facade.Instance.UpdateStagePanelScore((stageManager.score + _score));
        }
    }

    public bool UpdateStage(float deltaTime)//移动逻辑放这里
    {
        bool re = Move(deltaTime);
        UpdateCamera();
        return re;
    }

    public override void OnRevive(int index)
    {
        // Re-armed before restoring, so the bonus can be earned again on this attempt.
        checkFinalScore = true;
        base.OnRevive(index);
        // Index -1 means restart from Initialize's saved state; any other index reads
        // revivePosition and reviveAngle at the same position.
        if (index == -1)
        {
            position = startPosition;
            UpdateMoveAngle(startAngle);
            inputCount = 0;
        }
        else
        {
            position = revivePosition[index];
            UpdateMoveAngle(reviveAngle[index]);//重生角度
            inputCount = 0;
        }
        // All points become scorable again; points above the revive height are lit and points at
        // or below it stay dark, compared by transform height.
        for (int i = 0; i != pathPoints.Length; i++)
        {
            pathPoints[i].flag = false;
            if (pathPoints[i].transform.position.y > position.y)
            {
                if (!pathPoints[i].sr.enabled)
                {
                    pathPoints[i].sr.enabled = true;
                }
            }
            else
            {
                if (pathPoints[i].sr.enabled) pathPoints[i].sr.enabled = false;
            }
        }
        transform.position = position;
        UpdateCamera();
    }

    public override void Generate(XmlElement rootNode)
    {
        base.Generate(rootNode);
        // Attributes x, y, ms, ma, dx, dy and cl are required; float.Parse reads them with dots
        // whatever the phone's locale and throws if one is absent.
        position.x = float.Parse(rootNode.GetAttribute("x"), CultureInfo.InvariantCulture);
        position.y = float.Parse(rootNode.GetAttribute("y"), CultureInfo.InvariantCulture);
        transform.position = position;

        moveSpeed = float.Parse(rootNode.GetAttribute("ms"), CultureInfo.InvariantCulture);
        // Parsed as an integer number of degrees.
        angle = int.Parse(rootNode.GetAttribute("ma"));
        moveDir.x = float.Parse(rootNode.GetAttribute("dx"), CultureInfo.InvariantCulture);
        moveDir.y = float.Parse(rootNode.GetAttribute("dy"), CultureInfo.InvariantCulture);
        clipLen = float.Parse(rootNode.GetAttribute("cl"), CultureInfo.InvariantCulture);
        // Children are read in order; each holds tab-separated values, and two-component lists
        // take pairs, so an odd trailing value is dropped by the halving.
        XmlNodeList xmlNL = rootNode.ChildNodes;
        Vector2[] uv = null;
        Vector3[] verts = null;
        Color[] vecA = null;
        int[] tris = null;

        Vector2[] uv1 = null;
        Vector3[] verts1 = null;
        Color[] vecA1 = null;
        int[] tris1 = null;




        if (s_pfbSnakeBeatPoint == null)
        {
            s_pfbSnakeBeatPoint = Resources.Load<GameObject>("pfb_SnakeBeatPoint");
        }
        // This object parents the beat points and the path mesh.
        Transform stageTransf = new GameObject("SSC_STAGE").transform;
        stageTransf.gameObject.layer = 9;
        stageTransf.position = Vector3.zero;
        for (int i = 0; i != xmlNL.Count; i++)
        {
            XmlElement subNode = xmlNL.Item(i) as XmlElement;
            switch (subNode.Name)
            {
                case "SBP":
                    string[] strs = subNode.InnerText.Split(new char[] { '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                    // Each x,y pair becomes an instantiated beat-point prefab with a
                    // SnakeBeatPoint added.
                    pathPoints = new SnakeBeatPoint[strs.Length / 2];
                    for (int j = 0; j < pathPoints.Length; j++)
                    {
                        Vector2 point = new Vector2(float.Parse(strs[j * 2], CultureInfo.InvariantCulture), float.Parse(strs[j * 2 + 1], CultureInfo.InvariantCulture));
                        GameObject goBPoint = Instantiate<GameObject>(s_pfbSnakeBeatPoint, stageTransf);
                        goBPoint.transform.position = point;
                        pathPoints[j] = goBPoint.AddComponent<SnakeBeatPoint>();
                    }
                    break;
                case "REVIVE_ANGLE":
                    string[] reviveAngles = subNode.InnerText.Split(new char[] { '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                    reviveAngle = new int[reviveAngles.Length];
                    for (int j = 0; j < reviveAngle.Length; j++)
                    {
                        reviveAngle[j] = int.Parse(reviveAngles[j]);
                    }
                    break;
                case "MESH_VER":
                    string[] mvs = subNode.InnerText.Split(new char[] { '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                    // Only x and y are read; z stays 0.
                    verts = new Vector3[mvs.Length / 2];
                    for (int j = 0; j != verts.Length; j++)
                    {
                        verts[j].x = float.Parse(mvs[j * 2], CultureInfo.InvariantCulture);
                        verts[j].y = float.Parse(mvs[j * 2 + 1], CultureInfo.InvariantCulture);
                    }
                    break;
                case "MESH_UV":
                    string[] muvs = subNode.InnerText.Split(new char[] { '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                    uv = new Vector2[muvs.Length / 2];
                    for (int j = 0; j != uv.Length; j++)
                    {
                        uv[j].x = float.Parse(muvs[j * 2], CultureInfo.InvariantCulture);
                        uv[j].y = float.Parse(muvs[j * 2 + 1], CultureInfo.InvariantCulture);
                    }
                    break;
                case "MESH_TRI":
                    string[] mtrss = subNode.InnerText.Split(new char[] { '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                    tris = new int[mtrss.Length];
                    for (int j = 0; j != tris.Length; j++)
                    {
                        tris[j] = int.Parse(mtrss[j]);
                    }
                    break;
                case "MESH_A":
                    string[] mas = subNode.InnerText.Split(new char[] { '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                    // Only alpha is read, so r, g and b stay 0 in the path colours.
                    vecA = new Color[mas.Length];
                    for (int j = 0; j != vecA.Length; j++)
                    {
                        vecA[j].a = float.Parse(mas[j], CultureInfo.InvariantCulture);
                    }
                    break;
                case "LINE_MESH_VER":
                    string[] mvs1 = subNode.InnerText.Split(new char[] { '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                    verts1 = new Vector3[mvs1.Length / 2];
                    for (int j = 0; j != verts1.Length; j++)
                    {
                        verts1[j].x = float.Parse(mvs1[j * 2], CultureInfo.InvariantCulture);
                        verts1[j].y = float.Parse(mvs1[j * 2 + 1], CultureInfo.InvariantCulture);
                    }
                    break;
                case "LINE_MESH_UV":
                    string[] muvs1 = subNode.InnerText.Split(new char[] { '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                    uv1 = new Vector2[muvs1.Length / 2];
                    for (int j = 0; j != uv1.Length; j++)
                    {
                        uv1[j].x = float.Parse(muvs1[j * 2], CultureInfo.InvariantCulture);
                        uv1[j].y = float.Parse(muvs1[j * 2 + 1], CultureInfo.InvariantCulture);
                    }
                    break;
                case "LINE_MESH_TRI":
                    string[] mtrss1 = subNode.InnerText.Split(new char[] { '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                    tris1 = new int[mtrss1.Length];
                    for (int j = 0; j != tris1.Length; j++)
                    {
                        tris1[j] = int.Parse(mtrss1[j]);
                    }
                    break;
                case "LINE_MESH_A":                     //我们让A通道保持能整除2.0的数字，用来描述动画
                    string[] mas11 = subNode.InnerText.Split(new char[] { '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                    // LINE_MESH_A and LINE_MESH_R fill the same colour array; whichever element
                    // comes first sets its length, and the other must supply at least that many
                    // values.
                    if (vecA1 == null)
                    {
                        vecA1 = new Color[mas11.Length];
                    }
                    for (int j = 0; j != vecA1.Length; j++)
                    {
                        vecA1[j].a = float.Parse(mas11[j], CultureInfo.InvariantCulture);
                    }
                    break;
                case "LINE_MESH_R":
                    string[] mas111 = subNode.InnerText.Split(new char[] { '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                    if (vecA1 == null)
                    {
                        vecA1 = new Color[mas111.Length];
                    }
                    for (int j = 0; j != vecA1.Length; j++)
                    {
                        vecA1[j].r = float.Parse(mas111[j], CultureInfo.InvariantCulture);
                    }
                    break;
                case "C2D":
                    string[] ps = subNode.InnerText.Split(new char[] { '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                    Vector2[] points = new Vector2[ps.Length / 2];
                    for (int j = 0; j != points.Length; j++)
                    {
                        points[j].x = float.Parse(ps[j * 2], CultureInfo.InvariantCulture);
                        points[j].y = float.Parse(ps[j * 2 + 1], CultureInfo.InvariantCulture);
                    }
                    // Each C2D element makes its own trigger edge collider in world coordinates at
                    // the origin, not under stageTransf.
                    EdgeCollider2D ec = new GameObject("C2D").AddComponent<EdgeCollider2D>();
                    ec.transform.position = Vector3.zero;
                    ec.gameObject.layer = 9;
                    ec.points = points;
                    ec.isTrigger = true;
                    break;
                // BASE is skipped here; any other unknown name is logged as an error when logging
                // is on.
                case "BASE":
                    break;
                default:
                    if (Facade.LogEnabled)
                    {
                        Debug.LogError(subNode.Name);
                    }
                    break;
            }
        }
        if (tabArray != null)
        {

            for (int i = 0; i != tabArray.Length; i++)
            {
                // Each tab object's name must parse as a beat-point index; the object hides when
                // that point triggers.
                int beatIndex = int.Parse(tabArray[i].name);
                // A copy local to each iteration, so each listener hides its own object.
                GameObject tabGO = tabArray[i];
                pathPoints[beatIndex].onTriggerAction.AddListener(() =>
                {
                    tabGO.SetActive(false);
                });
            }
        }
        // Any array whose element was absent stays null when assigned to the mesh.
        Mesh mesh = new Mesh();
        mesh.vertices = verts;
        mesh.triangles = tris;
        mesh.uv = uv;
        mesh.colors = vecA;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.RecalculateTangents();
        if (s_snakePathMaterial == null)
        {
            s_snakePathMaterial = Resources.Load<Material>("mat_SnakeStage_Path");
        }
        stageTransf.gameObject.AddComponent<MeshFilter>().mesh = mesh;
        MeshRenderer mr = stageTransf.gameObject.AddComponent<MeshRenderer>();
        mr.material = s_snakePathMaterial;
        mr.receiveShadows = false;
        Mesh mesh1 = new Mesh();
        mesh1.vertices = verts1;
        mesh1.triangles = tris1;
        mesh1.uv = uv1;
        // Red and alpha come from LINE_MESH_R and LINE_MESH_A; green and blue stay 0.
        mesh1.colors = vecA1;
        mesh1.RecalculateNormals();
        mesh1.RecalculateBounds();
        mesh1.RecalculateTangents();
        if (lineMaterial == null)
        {
            lineMaterial = Resources.Load<Material>("mat_SnakekStage_Line");
        }
        GameObject go = new GameObject("StageLine");
        go.transform.position = Vector3.zero;
        go.AddComponent<MeshFilter>().mesh = mesh1;
        mr = go.AddComponent<MeshRenderer>();
        // This is the shared material whose cutoff UpdateLineMaterial sets, so the change reaches
        // every renderer that uses it.
        mr.sharedMaterial = lineMaterial;
        mr.receiveShadows = false;
        if (transitionDoor != null)
        {
            transitionDoor.gameObject.layer = 9;
        }
        // The start marker is placed only for a stage whose startTimePoint is exactly 0.
        if (startTimePoint == 0)
        {
            if (s_startPoint == null)
            {
                s_startPoint = Resources.Load<GameObject>("pfb_SnakeStart");
            }
            GameObject.Instantiate<GameObject>(s_startPoint, position, Quaternion.identity, stageTransf);
        }

    }
}
