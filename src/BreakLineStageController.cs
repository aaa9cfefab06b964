/*
 * Drives a line stage in which a point climbs at upSpeed and, on each input, sprints diagonally to
 * the centre line at xOffset, where a raycast finds what it lands on before it turns off to one
 * side. Generate builds the beat points, revive data and track mesh from XML, Initialize indexes
 * the beat points by collider, and OnActive fixes the sprint vector. OnUpdate then feeds inputs
 * and UpdateStage, which dispatches on moveType to MoveUp, MoveTurn or MoveSprint; these share
 * position, l_r, pathTimeCount, beatPointIndex and one raycast buffer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BreakLineStageController : StageController
{
    /// <summary>
    /// Up climbs straight, Turn follows turnXPath away from the centre line for pathRunTime
    /// seconds, and Sprint crosses toward xOffset; y advances at upSpeed in all three, so y tracks
    /// elapsed time and is the value beat points judge.
    /// </summary>
    public enum MoveType
    {
        Sprint,
        Turn,
        Up
    }
    /// <summary>
    /// reviveDir, reviveMoveType and revivePathTimeCount are read by OnRevive at the same index as
    /// revivePosition, so each needs an entry for every revive point that gets used.
    /// </summary>
    public int[] reviveDir;
    public MoveType[] reviveMoveType;
    public float[] revivePathTimeCount;
    public float xOffset = 0;
    /// <summary>
    /// Side sign, -1 or 1: Turn places the point at xOffset plus l_r times the curve offset, and an
    /// input is accepted only while the point is on that side.
    /// </summary>
    public int l_r = -1;//方向
    /// <summary>
    /// When set, a sprint whose raycast hits nothing turns and carries on instead of failing.
    /// </summary>
    public bool invincible = false;

    private Transform cameraTransf;



    /// <summary>
    /// Inputs not yet spent; UpdateStage spends one per sprint, so a press made while a sprint is
    /// not allowed waits for the next allowed frame.
    /// </summary>
    public int inputCount = 0;

    /// <summary>
    /// Set whenever MoveTurn runs and cleared when a sprint starts, so only one sprint can begin
    /// per turn.
    /// </summary>
    public bool hitLine = true;

    /// <summary>
    /// Index into beatPointList of the point that must be hit next; every Miss result advances it.
    /// </summary>
    public int beatPointIndex;

    public Transform beatPointsParent;

    public int mHitCount;

    public BeatPoint mHitBeatPoint;

    int totalCount = 0;

    /// <summary>
    /// Beat points in the order they must be hit; OnRevive's search also assumes this order rises
    /// in y.
    /// </summary>
    public List<BeatPoint> beatPointList = new List<BeatPoint>();

    /// <summary>
    /// Lets the sprint raycast tell which beat point its collider belongs to.
    /// </summary>
    public Dictionary<Collider2D, BeatPoint> mColliderToBeadPoint = new Dictionary<Collider2D, BeatPoint>();

    public float cameraDistace = 1.5f;

    /// <summary>
    /// The sprint vector with its x sign applied, used as the sprint raycast direction.
    /// </summary>
    public Vector2 mSprintDirection = Vector2.zero;

    [Header(" NewMoveParam")] 
    public AnimationCurve turnXPath;
    public float pathLenX = 1.38f;
    public float sprintAngle = 15f;
    public float pathRunTime = 0.5f;
    public float upSpeed = 5f;
    public float sprintSpeed = 10f;

    [SerializeField]
    private LayerMask layerMask;
    public MoveType moveType = MoveType.Up;
    /// <summary>
    /// Set in OnActive with y fixed at 1, so a sprint climbs at upSpeed just like the other moves
    /// while x moves at x times sprintSpeed.
    /// </summary>
    private Vector3 sprintDirection;
    /// <summary>
    /// Seconds spent in the current Turn, compared with pathRunTime.
    /// </summary>
    public float pathTimeCount;
    /// <summary>
    /// Start position and side, restored by OnRevive(-1).
    /// </summary>
    private Vector2 startPosition;
    private int startlr;
    /// <summary>
    /// Projects where a sprint toward -l_r, the side an input would flip to, would meet the centre
    /// line: t is the time to cover the x gap and y rises upSpeed times t. With xOffset 0, position
    /// (-1.38, 10), l_r -1, sprintDirection.x 3.732 and sprintSpeed 10, t is 1.38 / 37.32 ≈ 0.037,
    /// and with upSpeed 5 the result is about (0, 10.185).
    /// </summary>
    public override Vector2 recordPosition
    {
        get
        {
            var result = new Vector2();
            var t = (xOffset - position.x) / (sprintDirection.x * sprintSpeed * -l_r);
            result.x = xOffset;
            result.y = position.y + sprintDirection.y * upSpeed * t;
            return result;
        }
    }

    /// <summary>
    /// Camera x captured when the last beat point is hit; OnTransition slides the camera from here.
    /// </summary>
    float cameraStartTranisionX;

    private Vector2 dir;
    public bool isMiss;
    public float missStartTime;

    /// <summary>
    /// One hit buffer shared by every cast; only the first entry is ever read.
    /// </summary>
    RaycastHit2D[] tmpRaycastHit2D = new RaycastHit2D[5];

    /// <summary>
    /// Prefab and material loaded from Resources once and shared by every instance.
    /// </summary>
    public static BeatPoint s_pfbBP;
    public static Material s_lineStageMaterial;

    /// <summary>
    /// Copies movement tuning from the shared moveParam, loading the default asset on first use,
    /// records the start state for OnRevive, and rebuilds the beat point list and collider map from
    /// the finders under beatPointsParent.
    /// </summary>
    public override void Initialize(int controllerIndex)
    {

        if (moveParam == null)
        {
            moveParam = Resources.Load<LineStageMoveParams>("default_line_stage_move_params");
        }
       
        turnXPath = moveParam.TurnXPath;
        pathLenX = moveParam.PathLenX;
        sprintAngle = moveParam.SprintAngle;
        pathRunTime = moveParam.PathRunTime;
        upSpeed = moveParam.UpSpeed;
        sprintSpeed = moveParam.SprintSpeed;
        layerMask = moveParam.HitLayerMask;

        this.dir = Vector2.up;
        base.Initialize(controllerIndex);
        startPosition = this.position;
        startlr = this.l_r;

        transform.up = Vector3.up;

        isMiss = false;

        beatPointList = new List<BeatPoint>();

        // With no parent the list stays empty; the movement checks guard on its count.
        int count = beatPointsParent ? beatPointsParent.childCount : 0;

        mColliderToBeadPoint.Clear();
        for (int i = 0; i != count; i++)
        {
            var finder = beatPointsParent.GetChild(i).GetComponent<IBeatPointFinder>();
            if (finder != null)
            {
                var points = finder.FindBeatPoints();
                for (int j = 0; j < points.Length; j++)
                {
                    points[j].OnHitPoint(this, 0, true);
                    if (points[j].mCollider != null)
                    {
                        // A collider shared by two points maps to whichever was found later.
                        if (mColliderToBeadPoint.ContainsKey(points[j].mCollider))
                        {
                            mColliderToBeadPoint[points[j].mCollider] = points[j];
                        }
                        else
                        {
                            mColliderToBeadPoint.Add(points[j].mCollider, points[j]);
                        }
                    }
                    else
                    {
                        // The point is still listed, but no sprint raycast can resolve to it.
                        Debug.LogError("BeatPoint Collider Is Null");
                    }
                    // List order follows child order, then each finder's own order.
                    beatPointList.Add(points[j]);
                }
            }
        }

        beatPointIndex = 0;

        Physics2D.LinecastNonAlloc(transform.position, position, tmpRaycastHit2D);
        Physics2D.RaycastNonAlloc(transform.position, Vector3.left, tmpRaycastHit2D);
        MoveSprint(0, true);
        MoveTurn(0, true);
    }

    /// <summary>
    /// Once the drawn position reaches the y of the next revive point, records it unless the run
    /// has already missed or the pending beat point would count as missed at this height. Recording
    /// clears the temporary score, crowns and cups and returns the index just passed; otherwise the
    /// result is -1, also after the last revive point.
    /// </summary>
    public override int UpdateRevivePoint()
    {
        if (targetReviveIndex != revivePosition.Length)
        {
            if (transform.position.y >= revivePosition[targetReviveIndex].y)
            {
                var beatPointsCount = beatPointList.Count;
                if (isMiss || (beatPointsCount != 0 && beatPointsCount > beatPointIndex && beatPointList[beatPointIndex].IsMiss(this, position.y)))
                {
                    return -1;
                }

                targetReviveIndex += 1;
                tmpScore = 0;
                stageManager.ClearTmpCrownAndCup();
                return targetReviveIndex - 1;
            }
        }

        return -1;
    }

    /// <summary>
    /// Pushes the new palette to every beat point after the base update.
    /// </summary>
    public override void OnStageColorChange(StageColorConfig.Data data)
    {
        base.OnStageColorChange(data);
        foreach (var item in beatPointList)
        {
            item.UpdateColor(data);
        }
    }

    /// <summary>
    /// Climbs deltaTime * upSpeed; a ray over exactly that distance catches a StageTransition
    /// collider before the point passes it, snaps the point to the hit and starts the transition
    /// unless the pending beat point is missed.
    /// </summary>
    public MoveResult MoveUp(float deltaTime)
    {
        mHitCount = Physics2D.RaycastNonAlloc(transform.position, Vector2.up, tmpRaycastHit2D, deltaTime * upSpeed, layerMask);
        if (mHitCount > 0 && tmpRaycastHit2D[0].collider.CompareTag("StageTransition"))
        {
            // The miss is judged at the height the full move would reach, not at the snapped
            // point.
            if (beatPointIndex < beatPointList.Count && beatPointList[beatPointIndex].IsMiss(this, position.y + deltaTime * upSpeed))
            {
                position = tmpRaycastHit2D[0].point;
                return MoveResult.Miss;
            }
            else
            {
                stageManager.StartTransition();
                position = tmpRaycastHit2D[0].point;
                return MoveResult.ChanageStage;
            }
        }
        else if (beatPointIndex < beatPointList.Count && beatPointList[beatPointIndex].IsMiss(this, position.y + deltaTime * upSpeed))
        {
            position.y = position.y + deltaTime * upSpeed;
            return MoveResult.Miss;
        }
        else
        {
            position.y = position.y + deltaTime * upSpeed;
            return MoveResult.Success;
        }
    }

    /// <summary>
    /// Advances along turnXPath: x is the curve at pathTimeCount / pathRunTime, scaled by pathLenX
    /// on side l_r, while y climbs at upSpeed. With IsNoUse it returns Miss without moving.
    /// </summary>
    public MoveResult MoveTurn(float deltaTime, bool IsNoUse = false)
    {
        if(IsNoUse)
        {
            return MoveResult.Miss;
        }
        // Re-arms input so the next press can start a sprint from this turn.
        hitLine = true;
        moveType = MoveType.Turn;
        pathTimeCount += deltaTime;

        // The frame overruns the turn, so only its share is spent on the curve and the rest goes
        // to MoveUp. With pathRunTime 0.5, pathTimeCount 0.45 and deltaTime 0.1, the count becomes
        // 0.55, dt1 is 0.05 and MoveUp gets 0.05.
        if (pathTimeCount > pathRunTime)
        {
            var dt1 = deltaTime - (pathTimeCount - pathRunTime);
            position.y += upSpeed * dt1;
            // Pins x to the curve's end value so the climb continues from the turn's final offset.
            position.x = turnXPath.Evaluate(1f) * l_r * pathLenX + xOffset;
            var beatPointResult = MoveResult.Success;
            if (beatPointIndex < beatPointList.Count && beatPointList[beatPointIndex].IsMiss(this, position.y))
            {
                beatPointResult = MoveResult.Miss;
            }
            var upResult = MoveUp(pathTimeCount - pathRunTime);
            moveType = MoveType.Up;
            pathTimeCount = 0f;
            // Casts from the last drawn position to the new one, catching a transition crossed
            // anywhere along this frame's path.
            mHitCount = Physics2D.LinecastNonAlloc(this.transform.position, position, tmpRaycastHit2D, layerMask);
            if (mHitCount > 0 && tmpRaycastHit2D[0].collider.CompareTag("StageTransition"))
            {
                position = tmpRaycastHit2D[0].point;
                // A miss at the turn's end or during the climb blocks the transition.
                if (beatPointResult == MoveResult.Miss || upResult == MoveResult.Miss)
                {
                    return MoveResult.Miss;
                }
                else
                {
                    stageManager.StartTransition();
                    return MoveResult.ChanageStage;
                }
            }
            else
            {
                return beatPointResult == MoveResult.Miss ? MoveResult.Miss : upResult;
            }
        }

        position.y += upSpeed * deltaTime;
        position.x = turnXPath.Evaluate(pathTimeCount / pathRunTime) * l_r * pathLenX + xOffset;
        mHitCount = Physics2D.LinecastNonAlloc(this.transform.position, position, tmpRaycastHit2D, layerMask);
        if (mHitCount > 0 && tmpRaycastHit2D[0].collider.CompareTag("StageTransition"))
        {
            position = tmpRaycastHit2D[0].point;
            if (beatPointIndex < beatPointList.Count && beatPointList[beatPointIndex].IsMiss(this, position.y))
            {
                return MoveResult.Miss;
            }
            else
            {
                stageManager.StartTransition();
                return MoveResult.ChanageStage;
            }
        }
        else
        {
            return (beatPointIndex < beatPointList.Count) && beatPointList[beatPointIndex].IsMiss(this, position.y) ? MoveResult.Miss : MoveResult.Success;
        }
    }

    /// <summary>
    /// Moves diagonally toward xOffset; if this frame would cross the line, the point stops exactly
    /// on it, a ray along the sprint decides what was struck, and the rest of the frame is handed
    /// to MoveTurn.
    /// </summary>
    MoveResult MoveSprint(float deltaTime, bool IsNoUse = false)
    {
        if (IsNoUse)
        {
            return MoveResult.Miss;
        }

        var x = (position.x + sprintDirection.x * sprintSpeed * deltaTime * l_r);
        // Crossing means passing xOffset in the l_r direction, since UpdateStage flipped l_r
        // toward the line when the sprint began.
        if (l_r < 0 ? x < xOffset : x > xOffset)
        {

            // t is the time to reach xOffset: from x -1.38 with xOffset 0, sprintDirection.x
            // 3.732, sprintSpeed 10 and l_r 1, t ≈ 0.037 s, so with deltaTime 0.05 the turn gets
            // about 0.013 s.
            var t = (xOffset - position.x) / (sprintDirection.x * sprintSpeed * l_r);
            position.x = position.x + sprintDirection.x * sprintSpeed * t * l_r;
            position.y = position.y + sprintDirection.y * upSpeed * t;
            mSprintDirection.x = sprintDirection.x * l_r;
            mSprintDirection.y = sprintDirection.y;
            // The ray starts at the last drawn position and reaches up to 10 units along the
            // sprint, so the first collider on that segment is the one judged.
            int hitCount = Physics2D.RaycastNonAlloc(transform.position, mSprintDirection, tmpRaycastHit2D, 10f, layerMask);
            if (hitCount > 0)
            {
                Collider2D col = tmpRaycastHit2D[0].collider;
                if (col.CompareTag("StageTransition"))
                {
                    // A pending beat point missed at the hit height blocks the transition.
                    if (beatPointIndex < beatPointList.Count)
                    {
                        if (beatPointList[beatPointIndex].IsMiss(this, tmpRaycastHit2D[0].point.y))
                        {
                            return MoveResult.Miss;
                        }
                    }
                    stageManager.StartTransition();
                    // The time left after reaching the line is spent climbing.
                    MoveUp(deltaTime - t);
                    return MoveResult.ChanageStage;
                }
                else if (mColliderToBeadPoint.TryGetValue(col, out var bp) && bp != null)
                {
                    // A finished point, or no pending point at all, ends the run with Fail.
                    if (beatPointIndex >= beatPointList.Count || bp.finish)
                    {
                        return MoveResult.Fail;
                    }

                    // Hitting the expected point registers it and multiplies l_r by its HitDir, so
                    // a HitDir of -1 reverses the side the turn bends toward.
                    if (bp == beatPointList[beatPointIndex])
                    {
                        beatPointList[beatPointIndex].OnHitPoint(this, position.y, false);
                        l_r *= bp.HitDir;
                        // On the final controller, hitting the last point without a miss starts
                        // the end transition and fixes the camera's starting x for it.
                        if (finalController)
                        {
                            if (bp == beatPointList[beatPointList.Count - 1])
                            {
                                if (!isMiss)
                                {
                                    transition = true;
                                    cameraStartTranisionX = cameraTransf.position.x;
                                }
                            }
                        }
                        return MoveTurn(deltaTime - t);
                    }
                    else
                    {

                        // A different point was struck: the first such error marks the run missed,
                        // shows the hint and starts the blink, yet the struck point is still
                        // registered and the turn still happens.
                        if (!isMiss)
                        {
                            this.isMiss = true;

                            var currentBeatPoint = beatPointList[beatPointIndex];
                            // The hint sits pathLenX from the centre line on the side opposite
                            // l_r, just below the pending point.
                            var ft = Facade.Instance.ShowLineStageMissHint(new Vector3(xOffset - l_r * pathLenX, currentBeatPoint.transform.position.y - 0.1876f));
                            var tex = ft.textMesh;

                            missPlayEnd = false;
                            missStartTime = Time.time;
                            var colorIndex = 0;
                            var timeCount4Anim = 0f;
                            var noColor = new Color(0f, 0f, 0f, 0f);
                            var finalCol = tex.color;
                            // Seven 0.15 s steps switch the pending point's sprite and the hint
                            // text on and off, ending visible after about 1.05 s.
                            var visibleSteps = new[] { true, false, true, false, true, false, true, };
                            var stepColors = new[]
                            {
                            finalCol,noColor,finalCol,noColor,finalCol,noColor,finalCol,

                        };
                            var colorLen = visibleSteps.Length;
                            var interval = 0.15f;
                            if (tabArray != null)
                            {
                                foreach (var item in tabArray)
                                {
                                    item.SetActive(false);
                                }
                            }
                            // Runs each tick with that tick's time and returns true once the blink
                            // finishes, or at once if missPlayEnd was already set elsewhere, as on
                            // Fail.
                            Facade.Instance.actionQueue.PushAction(dt =>
                            {
                                if (missPlayEnd)
                                {
                                    return true;
                                }
                                timeCount4Anim += dt;
                                // At 0.32 s the index is 2 (shown); at 0.47 s it is 3 (hidden).
                                colorIndex = (int)(timeCount4Anim / interval);
                                if (colorIndex >= colorLen)
                                {
                                    currentBeatPoint.sr.enabled = visibleSteps[colorLen - 1];
                                    tex.color = stepColors[colorLen - 1];
                                    missPlayEnd = true;
                                    return true;
                                }
                                else
                                {
                                    currentBeatPoint.sr.enabled = visibleSteps[colorIndex];
                                    tex.color = stepColors[colorIndex];
                                    return false;
                                }
                            });
                        }

                        bp.OnHitPoint(this, position.y, false);
                        l_r *= bp.HitDir;
                        return MoveTurn(deltaTime - t);
                    }
                }
                // A collider that is neither a transition nor a mapped beat point still turns the
                // point but counts as a Miss.
                MoveTurn(deltaTime - t);
                return MoveResult.Miss;
            }
            else
            {
                // Nothing on the line: the point freezes at the line in Turn and the run fails.
                if (!invincible)
                {
                    moveType = MoveType.Turn;
                    transform.position = position;
                    hitLine = true;
                    return MoveResult.Fail;
                }
                else
                {
                    MoveTurn(deltaTime - t);
                    return MoveResult.Success;
                }
            }
        }

        position = new Vector2(position.x + sprintDirection.x * sprintSpeed * deltaTime * l_r, position.y + sprintDirection.y * upSpeed * deltaTime);
        if (beatPointIndex < beatPointList.Count && beatPointList[beatPointIndex].IsMiss(this, position.y))
        {
            return MoveResult.Miss;
        }
        else
        {
            return MoveResult.Success;
        }
    }

    public override void OnActive(float clipTimeCount)
    {
        base.OnActive(clipTimeCount);

        var mainCamera = Camera.main;
        if (mainCamera != null)
        {
            cameraTransf = mainCamera.transform;
            cameraTransf.localEulerAngles = new Vector3(0, 0, 0f);
        }

        // Rotating right by sprintAngle gives (cos, sin); dividing by sin makes y 1 and x the
        // cotangent, about 3.732 for 15 degrees. sprintAngle needs a nonzero sine, and MoveSprint
        // and recordPosition divide by this x, so this must run before them.
        sprintDirection = Quaternion.Euler(0f, 0f, sprintAngle) * Vector3.right;
        sprintDirection.x = sprintDirection.x / sprintDirection.y;
        sprintDirection.y = 1f;
        // Replaces the mask Initialize copied from moveParam.
        layerMask = LayerMask.GetMask("LineStage");
        isMiss = false;
    }

    /// <summary>
    /// Only counts the press; UpdateStage decides when it is spent.
    /// </summary>
    public override void HandleInput()
    {
        inputCount++;
    }

    /// <summary>
    /// For the final controller until the end animation starts, keeps the point moving in Up or
    /// Turn, with a Sprint left in place. The camera follows y while its x slides from
    /// cameraStartTranisionX to the point as timeCount4Transition goes from 0 to 1; Mathf.Lerp
    /// clamps beyond that.
    /// </summary>
    public override void OnTransition(float deltaTime, float clipTime)
    {
        base.OnTransition(deltaTime, clipTime);
        if (finalController && !endAnimIsPlaying)
        {
            transform.up = Vector2.up;
            switch (moveType)
            {
                case MoveType.Up:
                    MoveUp(deltaTime);
                    break;
                case MoveType.Turn:
                    MoveTurn(deltaTime);
                    break;
                default:
                    break;
            }
            transform.position = position;
            var pos = cameraTransf.position;
            pos.x = Mathf.Lerp(cameraStartTranisionX, position.x, timeCount4Transition);
            pos.y = position.y;
            cameraTransf.position = pos;
            // The end animation starts once, after timeCount4Transition passes 2; endAnimIsPlaying
            // stops it from repeating.
            if (this.timeCount4Transition > 2f)
            {
                endAnimIsPlaying = true;
                stageManager.PlayEndAnim(position);
            }
        }
    }

    /// <summary>
    /// In auto mode, when the next scripted input time falls inside this frame, splits the frame
    /// there: the part before the input runs, then the input, then the rest. With deltaTime 0.02,
    /// clipTime 1.005 and input at 1.0, dt is 0.015 and the remainder 0.005. At most one scripted
    /// input is used per call.
    /// </summary>
    public override bool OnUpdate(float deltaTime, float clipTime, bool auto)
    {
        if (auto && inputIndex != inputTimePoints.Length && clipTime > inputTimePoints[inputIndex])
        {

            var dt = deltaTime - clipTime + inputTimePoints[inputIndex];
            var result = UpdateStage(dt);
            // A stage that has ended skips the input and the remainder.
            if (result)
            {
                return result;
            }
            HandleInput();
            inputIndex++;
            return UpdateStage(deltaTime - dt);
        }

        return UpdateStage(deltaTime);
    }

    /// <summary>
    /// After a miss, movement continues for this many seconds of Time.time, then the point stops.
    /// </summary>
    float waitMissPlayMoveableTime = 0.5f;//延迟 miss时View 还不能运动

    /// <summary>
    /// False while a miss blink runs; set true by the blink's end, by Fail, or by a stage change
    /// after a miss.
    /// </summary>
    bool missPlayEnd = true;

    /// <summary>
    /// Runs one movement step and maps its result: returns true on Fail, once a miss's blink has
    /// ended, or on a stage change after a miss, and false otherwise.
    /// </summary>
    private bool UpdateStage(float deltaTime)
    {
        var result = MoveResult.Success;
        if (!isMiss || (Time.time - missStartTime) < waitMissPlayMoveableTime)
        {
            if (inputCount != 0)
            {
                // A press is spent only when the point is off the line on its l_r side and a turn
                // has re-armed hitLine; l_r then flips so the sprint heads back across xOffset.
                if ((this.l_r < 0 ? this.position.x < this.xOffset : this.position.x > this.xOffset) && hitLine)
                {
                    inputCount--;
                    hitLine = false;
                    l_r = -l_r;

                    moveType = MoveType.Sprint;

                    pathTimeCount = 0;
                }
            }
            switch (moveType)
            {
                case MoveType.Up:
                    result = MoveUp(deltaTime);
                    break;
                case MoveType.Turn:
                    result = MoveTurn(deltaTime);
                    break;
                case MoveType.Sprint:
                    result = MoveSprint(deltaTime);
                    break;
                default:
                    break;
            }
           

            // Faces the point along this frame's travel, then moves the transform, which the next
            // frame's casts use as the previous position.
            dir = position - new Vector2(transform.position.x, transform.position.y);
            transform.up = dir;
            transform.position = position;
        }

        // The first Miss from a move method shows the same hint and blink as striking the wrong
        // beat point in MoveSprint.
        if (!isMiss && result == MoveResult.Miss)
        {
            this.isMiss = true;
            Debug.Log("Miss");

            var currentBeatPoint = beatPointList[beatPointIndex];
            var ft = Facade.Instance.ShowLineStageMissHint(new Vector3(xOffset - l_r * pathLenX, currentBeatPoint.transform.position.y - 0.1876f));
            var tex = ft.textMesh;



            missPlayEnd = false;
            missStartTime = Time.time;
            var colorIndex = 0;
            var timeCount4Anim = 0f;
            var noColor = new Color(0f, 0f, 0f, 0f);
            var finalCol = tex.color;
            var visibleSteps = new[] { true, false, true, false, true, false, true, };
            var stepColors = new[]
            {
                finalCol,noColor,finalCol,noColor,finalCol,noColor,finalCol,

            };
            var colorLen = visibleSteps.Length;
            var interval = 0.15f;
            if (tabArray != null)
            {
                foreach (var item in tabArray)
                {
                    item.SetActive(false);
                }
            }
            Facade.Instance.actionQueue.PushAction(dt =>
            {
                if (missPlayEnd)
                {
                    return true;
                }
                timeCount4Anim += dt;
                colorIndex = (int)(timeCount4Anim / interval);
                if (colorIndex >= colorLen)
                {
                    currentBeatPoint.sr.enabled = visibleSteps[colorLen - 1];
                    tex.color = stepColors[colorLen - 1];
                    missPlayEnd = true;
                    return true;
                }
                else
                {
                    currentBeatPoint.sr.enabled = visibleSteps[colorIndex];
                    tex.color = stepColors[colorIndex];
                    return false;
                }
            });
        }

        // Every Miss result, including later ones, resets the combo and moves on to the next beat
        // point.
        if (result == MoveResult.Miss)
        {
            Facade.Instance.UpdateStageCombo(0);
            beatPointIndex++;
        }

        // The camera stops following once the run has missed.
        if (!isMiss)
        {
            UpdateCamera();
        }
        else if (missPlayEnd)
        {
            return true;
        }

        if (result == MoveResult.Fail)
        {
            missPlayEnd = true;
            return true;
        }
        else if (result == MoveResult.ChanageStage)
        {
            if (isMiss)
            {
                missPlayEnd = true;
                return true;
            }
            else
            {
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Keeps the camera on the centre line at xOffset, following y, at z -10.
    /// </summary>
    public override void UpdateCamera()
    {
        if (cameraTransf)
        {
            Vector3 offsetPos = position;
            offsetPos.z = -10;
            offsetPos.x = xOffset;
            cameraTransf.position = offsetPos;
        }
    }
    /// <summary>
    /// Restores the move state saved for revive point index, or the start state for -1, then points
    /// beatPointIndex at the first beat point above the new y and resets that point and every later
    /// one.
    /// </summary>
    public override void OnRevive(int index)
    {
        inputCount = 0;

        base.OnRevive(index);
        isMiss = false;
        transform.up = Vector2.up;
        if (index != -1)
        {
            position = revivePosition[index];
            moveType = reviveMoveType[index];
            pathTimeCount = revivePathTimeCount[index];
            l_r = reviveDir[index];
        }
        else
        {
            position = startPosition;
            moveType = MoveType.Up;
            pathTimeCount = 0f;
            l_r = startlr;
        }
        hitLine = true;
        beatPointIndex = 0;
        // If no point lies above, the index stays 0 and every point is reset; the group lookup
        // below needs beatPointList to be non-empty.
        for (int i = 0; i != beatPointList.Count; i++)
        {
            if (position.y < beatPointList[i].transform.position.y)
            {
                beatPointIndex = i;
                break;
            }
        }
        for (int i = beatPointIndex; i != beatPointList.Count; i++)
        {
            beatPointList[i].OnRevive();
        }
        if (beatPointList[beatPointIndex].group != null)
        {
            beatPointList[beatPointIndex].group.finishCount = beatPointList[beatPointIndex].groupID;
        }

        transform.position = position;
        UpdateCamera();
    }

    /// <summary>
    /// Builds the stage from XML: attributes o, x and y give xOffset and the start position, BP and
    /// BPG children create beat points named by a running id in document order, REVIVE_ children
    /// fill the revive arrays, and MESH_ children supply tab-separated vertices, UVs and triangle
    /// indices for the track mesh on beatPointsParent.
    /// </summary>
    public override void Generate(XmlElement rootNode)
    {
        base.Generate(rootNode);

        xOffset = float.Parse(rootNode.GetAttribute("o"), CultureInfo.InvariantCulture);
        position.x = float.Parse(rootNode.GetAttribute("x"), CultureInfo.InvariantCulture);
        position.y = float.Parse(rootNode.GetAttribute("y"), CultureInfo.InvariantCulture);

        transform.position = position;
        beatPointsParent = new GameObject("Stage").transform;
        beatPointsParent.position = Vector3.zero;
        if (s_pfbBP == null)
        {
            s_pfbBP = Resources.Load<BeatPoint>("pfb_LineStage_Point");
        }

        int id = 0;

        var childNodes = rootNode.ChildNodes;
        Vector2[] uv = null;
        Vector3[] ver = null;
        Color[] colors = null;
        int[] tri = null;
        List<BeatPoint> bpList = new List<BeatPoint>();
        for (int i = 0; i != childNodes.Count; i++)
        {
            var node = childNodes.Item(i) as XmlElement;
            switch (node.Name)
            {
                case "BP":
                    var bp = Instantiate(s_pfbBP, new Vector3(float.Parse(node.GetAttribute("x"), CultureInfo.InvariantCulture), float.Parse(node.GetAttribute("y"), CultureInfo.InvariantCulture)), Quaternion.identity, beatPointsParent);
                    bp.name = id.ToString();
                    bp.SetLen(float.Parse(node.GetAttribute("l"), CultureInfo.InvariantCulture));
                    bp.HitDir = int.Parse(node.GetAttribute("d"));
                    id++;
                    bpList.Add(bp);
                    break;
                // A group's points sit under their own object, which gets a BeatPointGroup; ids
                // keep counting across groups, so a bpList index equals the point's name.
                case "BPG":
                    var bpg = new GameObject();
                    bpg.transform.SetParent(beatPointsParent);
                    bpg.transform.position = new Vector2(float.Parse(node.GetAttribute("x"), CultureInfo.InvariantCulture), float.Parse(node.GetAttribute("y"), CultureInfo.InvariantCulture));
                    var count = node.ChildNodes.Count;
                    var bpNodeLsit = node.ChildNodes;
                    for (int j = 0; j != count; j++)
                    {
                        var bpNode = bpNodeLsit.Item(j) as XmlElement;
                        var groupPoint = Instantiate(s_pfbBP, new Vector3(float.Parse(bpNode.GetAttribute("x"), CultureInfo.InvariantCulture), float.Parse(bpNode.GetAttribute("y"), CultureInfo.InvariantCulture)), Quaternion.identity, bpg.transform);
                        groupPoint.SetLen(float.Parse(bpNode.GetAttribute("l"), CultureInfo.InvariantCulture));
                        groupPoint.HitDir = int.Parse(bpNode.GetAttribute("d"));
                        groupPoint.name = id.ToString();
                        id++;
                        bpList.Add(groupPoint);
                    }
                    bpg.AddComponent<BeatPointGroup>();
                    break;
                case "REVIVE_MOVE_TYPE":
                    reviveMoveType = new MoveType[node.ChildNodes.Count];
                    for (int j = 0; j != reviveMoveType.Length; j++)
                    {
                        reviveMoveType[j] = (MoveType)int.Parse((node.ChildNodes[j] as XmlElement).GetAttribute("mt"));
                    }
                    break;
                case "REVIVE_PATH_TIME":
                    revivePathTimeCount = new float[node.ChildNodes.Count];
                    for (int j = 0; j != revivePathTimeCount.Length; j++)
                    {
                        revivePathTimeCount[j] = float.Parse((node.ChildNodes[j] as XmlElement).GetAttribute("ptc"), CultureInfo.InvariantCulture);
                    }
                    break;
                case "REVIVE_DIR":
                    reviveDir = new int[node.ChildNodes.Count];
                    for (int j = 0; j != reviveDir.Length; j++)
                    {
                        reviveDir[j] = int.Parse((node.ChildNodes[j] as XmlElement).GetAttribute("d"));
                    }
                    break;
                case "MESH_VER":
                    var verCoords = node.InnerText.Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    // Values pair up as x then y; an odd trailing value is dropped by the integer
                    // division.
                    ver = new Vector3[verCoords.Length / 2];
                    colors = new Color[ver.Length];
                    for (int j = 0; j != ver.Length; j++)
                    {
                        colors[j] = Color.white;
                        ver[j].x = float.Parse(verCoords[j * 2], CultureInfo.InvariantCulture);
                        ver[j].y = float.Parse(verCoords[j * 2 + 1], CultureInfo.InvariantCulture);
                    }
                    // Vertices 0, 2, last and third from last get alpha 0, so the list needs at
                    // least three vertices.
                    colors[0].a = 0f;
                    colors[2].a = 0f;
                    colors[colors.Length - 1].a = 0f;
                    colors[colors.Length - 3].a = 0f;
                    break;
                case "MESH_UV":
                    var uvCoords = node.InnerText.Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    uv = new Vector2[uvCoords.Length / 2];
                    for (int j = 0; j != uv.Length; j++)
                    {
                        uv[j].x = float.Parse(uvCoords[j * 2], CultureInfo.InvariantCulture);
                        uv[j].y = float.Parse(uvCoords[j * 2 + 1], CultureInfo.InvariantCulture);
                    }
                    break;
                case "MESH_TRI":
                    var tris = node.InnerText.Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    tri = new int[tris.Length];
                    for (int j = 0; j != tri.Length; j++)
                    {
                        tri[j] = int.Parse(tris[j]);
                    }
                    break;
                // BASE is accepted with no work here; any other unknown name is logged.
                case "BASE":
                    break;
                default:
                    Debug.LogError(node.Name);
                    break;
            }
        }

        // Each tab object is named by a beat point id, and hitting that point hides it; a
        // non-numeric name or an id beyond bpList throws.
        for (int i = 0; i != tabArray.Length; i++)
        {
            var pointId = int.Parse(tabArray[i].name);
            var tabGO = tabArray[i];
            bpList[pointId].onHitAction.AddListener(() =>
            {
                tabGO.SetActive(false);
            });
        }

        var mesh = new Mesh();
        mesh.vertices = ver;
        mesh.triangles = tri;
        mesh.uv = uv;
        mesh.colors = colors;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.RecalculateTangents();

        if (s_lineStageMaterial == null)
        {
            s_lineStageMaterial = Resources.Load<Material>("mat_default_lineStage");
        }

        beatPointsParent.gameObject.AddComponent<MeshFilter>().mesh = mesh;
        var mr = beatPointsParent.gameObject.AddComponent<MeshRenderer>();
        mr.material = s_lineStageMaterial;
        mr.receiveShadows = false;

        if (transitionDoor != null)
        {
            transitionDoor.gameObject.layer = 13;
        }
        enabled = false;
    }

    /// <summary>
    /// Shared by all instances; Initialize loads the default asset while this is null.
    /// </summary>
    public static LineStageMoveParams moveParam = null; 
}
