using UnityEngine;

public class ScaleCurveAnim : MonoBehaviour {
    public AnimationCurve yScalePath;
    public AnimationCurve zScalePath;
    public AnimationCurve xScalePath;
    public float speed;
    public float offset;
    public bool replayOnEnable;
    void OnEnable()
    {
        if (replayOnEnable)
            timeCount = 0;
    }
    float timeCount;
	void Update () {
        timeCount += Time.deltaTime;

        Vector3 scale = transform.localScale;
        bool canApply = false;
        // Each assigned curve drives one axis, and a null or empty (unassigned) curve leaves that
        // axis at its current scale.
        if (yScalePath != null && yScalePath.length != 0)
        {
            canApply = true;
            scale.y = yScalePath.Evaluate(timeCount * speed+offset);
        }
        if (xScalePath != null && xScalePath.length != 0)
        {
            canApply = true;
            scale.x = xScalePath.Evaluate(timeCount * speed + offset);
        }
        if (zScalePath != null && zScalePath.length != 0)
        {
            canApply = true;
            scale.z = zScalePath.Evaluate(timeCount * speed + offset);
        }
        // Nothing is written when all three curves are null or empty.
        if (canApply)
            transform.localScale = scale;
	}
}
