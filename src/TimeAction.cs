/*
 * Small frame-driven timers and tweens. Each struct keeps its own elapsed time; the caller passes
 * the frame's delta to Update, which returns true once the action has finished. Because these are
 * structs, they must be updated in place, in a field or array slot; calling Update on a copy
 * advances only the copy. Most wait out an optional delay, then map (elapsed − delay) / time to a
 * progress t.
 */
using UnityEngine;
using UnityEngine.UI;


public struct DelayAction
{
    float m_TimeCount;
    float m_Time;

    public DelayAction(float time)
    {
        m_TimeCount = 0;
        m_Time = time;
    }

    public void Init(float time)
    {
        m_Time = time;
        m_TimeCount = 0;
    }

    /// <summary>
    /// Returns true only once the total exceeds time. With time 1 and steps of 0.5, the second call
    /// reaches exactly 1.0 and still returns false; the third returns true.
    /// </summary>
    public bool Update(float deltaTime)
    {
        m_TimeCount += deltaTime;
        return m_TimeCount > m_Time;
    }
}

public struct ImageColorAction
{
    Gradient m_Gradient;

    Image m_Image;

    float m_Time;

    float m_TimeCount;

    float m_Delay;

    public ImageColorAction(Image image, Gradient gradient, float time, float delay)
    {
        m_Image = image;
        m_Gradient = gradient;
        m_Delay = delay;
        m_Time = time;
        m_TimeCount = 0;
    }

    public bool Update(float dt)
    {
        m_TimeCount += dt;

        if (m_TimeCount < m_Delay)
            return false;

        // For example, delay 0.2 and time 0.5 at a total of 0.45 give t = 0.5, the middle of the
        // gradient. It reports done from t = 1 on.
        var t = (m_TimeCount - m_Delay) / m_Time;

        m_Image.color = m_Gradient.Evaluate(t);

        return t >= 1;
    }
}

public struct CanvasGroupAlphaAction
{
    AnimationCurve m_Curve;

    CanvasGroup m_CanvasGroup;

    float m_Time;

    float m_TimeCount;

    float m_Delay;

    public CanvasGroupAlphaAction(CanvasGroup canvasGroup, AnimationCurve curve, float time, float delay = 0f)
    {
        m_CanvasGroup = canvasGroup;
        m_Curve = curve;
        m_Delay = delay;
        m_Time = time;
        m_TimeCount = 0;
    }

    public bool Update(float dt)
    {
        m_TimeCount += dt;

        if (m_TimeCount < m_Delay)
            return false;

        // Uses the same timing as ImageColorAction, with the curve value written straight to
        // alpha.
        var t = (m_TimeCount - m_Delay) / m_Time;

        m_CanvasGroup.alpha = m_Curve.Evaluate(t);

        return t >= 1;
    }
}


public struct Move2TargetFixUI
{
    Transform m_Transf;
    float m_TimeCount;
    float m_Time;
    Vector3 m_startPosition;
    Vector3 m_targetPosition;
    bool m_disableOnAnimFinish;
    System.Action m_EndAction;
    float m_Delay;
    bool m_WorldSpace;

    bool m_getPos;
    System.Func<Vector3> m_getPosAction;

    /// <summary>
    /// The target is not read here. The first Update calls getPos, so a position that changes after
    /// construction is still picked up.
    /// </summary>
    public Move2TargetFixUI(Transform transf, float time, Vector3 startPosition,System.Func<Vector3> getPos, bool disableOnAnimFinish, System.Action endAction, bool worldSpace = true, float delay = 0f)
    {
        m_Time = time;
        m_Transf = transf;
        m_TimeCount = 0;
        m_startPosition = startPosition;
        m_disableOnAnimFinish = disableOnAnimFinish;
        m_EndAction = endAction;
        m_WorldSpace = worldSpace;
        m_Delay = delay;

        m_getPosAction = getPos;
        m_targetPosition = Vector3.zero;

        m_getPos = true;
    }

    public void Init(Transform transf, float time, Vector3 startPosition, System.Func<Vector3> getPos, bool disableOnAnimFinish, System.Action endAction, bool worldSpace = true, float delay = 0f)
    {
        m_Time = time;
        m_Transf = transf;
        m_TimeCount = 0;
        m_startPosition = startPosition;
        m_disableOnAnimFinish = disableOnAnimFinish;
        m_EndAction = endAction;
        m_WorldSpace = worldSpace;
       m_Delay = delay;

        m_getPosAction = getPos;
        m_getPos = true;
    }

    void SetPos(Vector3 pos)
    {
        if (m_WorldSpace)
            m_Transf.position = pos;
        else
            m_Transf.localPosition = pos;
    }

    public bool Update(float deltaTime)
    {
        if (m_getPos)
        {
            // Fetched on the first call, even while still in the delay, and then kept for the rest
            // of the move.
            m_targetPosition = m_getPosAction();
            m_getPos = false;
        }

        m_TimeCount += deltaTime;

        if (m_TimeCount < m_Delay)
        {
            return false;
        }

        // Vector3.Lerp clamps its factor to 0..1, so a frame that overshoots lands exactly on the
        // target.
        Vector3 newPos = Vector3.Lerp(m_startPosition, m_targetPosition, ((m_TimeCount - m_Delay) / m_Time));

        SetPos(newPos);

        // The object is switched on once the move begins, so it can wait hidden through the delay.
        if (!m_Transf.gameObject.activeSelf)
            m_Transf.gameObject.SetActive(true);

        // This check is strict, unlike the other actions, so progress must pass time rather than
        // just reach it. With disableOnAnimFinish set, the object is switched off before endAction
        // runs, and then both references are cleared.
        if ((m_TimeCount - m_Delay) > m_Time)
        {
            if (m_disableOnAnimFinish)
                m_Transf.gameObject.SetActive(false);
            m_EndAction?.Invoke();
            m_Transf = null;
            m_EndAction = null;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Drops the transform reference so a reused mover holds no object.
    /// </summary>
    public void OnRecycled()
    {
        m_Transf = null;
    }
}

/// <summary>
/// Moves a transform from a fixed start to a fixed target, as Move2TargetFixUI does with a target
/// read from a delegate. Without worldSpace the positions are local, as the UI callers pass them.
/// </summary>
public struct MoveAction
{
    Move2TargetFixUI m_Move;

    public MoveAction(Transform transf, float time, Vector3 startPosition, Vector3 targetPosition, bool disableOnAnimFinish, System.Action endAction, bool worldSpace = false, float delay = 0f)
    {
        // The lambda captures targetPosition, so the inner mover's first Update reads this fixed
        // value.
        m_Move = new Move2TargetFixUI(transf, time, startPosition, () => targetPosition, disableOnAnimFinish, endAction, worldSpace, delay);
    }

    public void Init(Transform transf, float time, Vector3 startPosition, Vector3 targetPosition, bool disableOnAnimFinish, System.Action endAction, bool worldSpace = false, float delay = 0f)
    {
        // Replaces the whole struct, which resets the elapsed time and the target fetch.
        this = new MoveAction(transf, time, startPosition, targetPosition, disableOnAnimFinish, endAction, worldSpace, delay);
    }

    public bool Update(float deltaTime)
    {
        return m_Move.Update(deltaTime);
    }
}

/// <summary>
/// After the delay, sets the target's x and y scale from the two curves over time (evaluated from 0
/// to 1), then calls endAction.
/// </summary>
public struct ScaleAction
{
    float m_Time;
    AnimationCurve m_CurveX;
    AnimationCurve m_CurveY;
    System.Action m_EndAction;
    Transform m_Target;
    float m_Delay;
    float m_TimeCount;

    /// <summary>
    /// ScaleAction has no constructor, so Init must set it up before Update; a default value has no
    /// curves and no target.
    /// </summary>
    public void Init(float time, AnimationCurve curveX, AnimationCurve curveY, System.Action endAction, Transform target, float delay = 0f)
    {
        m_Time = time;
        m_CurveX = curveX;
        m_CurveY = curveY;
        m_EndAction = endAction;
        m_Target = target;
        m_Delay = delay;
        m_TimeCount = 0;
    }

    public bool Update(float dt)
    {
        m_TimeCount += dt;

        if (m_TimeCount < m_Delay)
            return false;

        var t = (m_TimeCount - m_Delay) / m_Time;

        // z scale keeps its current value while x and y follow the curves.
        m_Target.localScale = new Vector3(m_CurveX.Evaluate(t), m_CurveY.Evaluate(t), m_Target.localScale.z);

        if (t >= 1)
        {
            m_EndAction?.Invoke();
            return true;
        }
        return false;
    }
}
