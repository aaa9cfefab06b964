/*
 * Pooled animation that scales target by scaleCurve and colors either textMesh or sr by the color
 * gradient over time seconds. PlayAnim resets it to the start and places the object, and Update
 * advances it, looping or recycling at the end.
 */
using UnityEngine;

public class ScaleAndColorAnim : MonoObjectPoolAble
{

    public AnimationCurve scaleCurve;
    public Gradient color;
    public TextMesh textMesh;
    public SpriteRenderer sr;
    public Transform target;
    public float time;
    public float scale = 1;
    public bool autoRecyle = false;
    float timeCount;
    bool useTextMesh;
    void Awake()
    {
        // The choice is made once here, so assigning textMesh later does not switch the color
        // target.
        if (textMesh != null)
        {
            useTextMesh = true;
        }
    }

    public void PlayAnim(Vector3 position, Quaternion rotation)
    {
        timeCount = 0;
        float i = timeCount / time;
        float szf = this.scaleCurve.Evaluate(i) * scale;
        this.target.localScale = new Vector3(szf, szf, 1);
        if (useTextMesh)
        {
            textMesh.color = this.color.Evaluate(i);
        }
        else
        {
            sr.color = this.color.Evaluate(i);
        }

        this.transform.position = position;
        this.transform.rotation = rotation;
    }
    void Update()
    {
        timeCount += Time.deltaTime;

        if (timeCount > time)
        {
            // Subtracting keeps the overshoot, so with time 1 a timeCount of 1.02 wraps to 0.02
            // when the animation loops.
            timeCount -= time;
            if (autoRecyle)
            {
                Recycle();
                return;
            }
        }
        float i = timeCount / time;
        float szf = this.scaleCurve.Evaluate(i) * scale;
        this.target.localScale = new Vector3(szf, szf, 1);
        if (useTextMesh)
        {
            textMesh.color = this.color.Evaluate(i);
        }
        else
        {
            sr.color = this.color.Evaluate(i);
        }
    }
}
