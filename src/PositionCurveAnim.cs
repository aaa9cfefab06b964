/*
 * With worldSpace off, sets local Y from a curve sampled at elapsed seconds times speed plus
 * offset, keeping X and Z.
 */
using UnityEngine;

public class PositionCurveAnim : MonoBehaviour {
    public AnimationCurve yPath;
    public bool worldSpace = true;
    public float speed;
    public float offset;
    float timeCount;
    public bool replayOnEnable;
    void OnEnable()
    {
        // Restarts from the curve's start on each enable; otherwise elapsed time continues from
        // where it left off.
        if (replayOnEnable)
            timeCount = 0;
    }
    void Update()
    {
        timeCount += Time.deltaTime;
        if (worldSpace)
        {
            
        }
        else
        {
            Vector3 pos = transform.localPosition;
            
            // Example: speed 2 and offset 0.5 after 1 second sample the curve at 2.5.
            transform.localPosition = new Vector3(pos.x,yPath.Evaluate(timeCount * speed+offset),pos.z);
        }
    }
}
