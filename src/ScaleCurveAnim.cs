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
        // Each assigned curve drives one axis, and a null curve leaves that axis at its current
        // scale.
        if (yScalePath != null)
        {
            canApply = true;
            scale.y = yScalePath.Evaluate(timeCount * speed+offset);
        }
        if (xScalePath != null)
        {
            canApply = true;
            scale.x = xScalePath.Evaluate(timeCount * speed + offset);
        }
        if (zScalePath != null)
        {
            canApply = true;
            scale.z = zScalePath.Evaluate(timeCount * speed + offset);
        }
        // Nothing is written when all three curves are null.
        if (canApply)
            transform.localScale = scale;
	}
}
