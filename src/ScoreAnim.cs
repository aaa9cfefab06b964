/*
 * Plays scaleCurve on this object's uniform scale over time seconds once per Play call, then
 * leaves the scale at exactly 1.
 */
using UnityEngine;

public class ScoreAnim : MonoBehaviour
{
    public AnimationCurve scaleCurve;
    public float time;
    bool play;
    float timeCount;

    /// <summary>
    /// Lets Play be run from the component's context menu in the editor.
    /// </summary>
    [ContextMenu("Play")]

    public void Play()
    {
        timeCount = 0;
        float szf = this.scaleCurve.Evaluate(0);
        this.transform.localScale = new Vector3(szf, szf, szf);
        this.play = true;
    }

    void Update()
    {
        if (this.play)
        {
            timeCount += Time.deltaTime;
            float szf = 1;
            if (timeCount > time)
            {
                play = false;
            }
            else
            {
                szf = this.scaleCurve.Evaluate(timeCount / time);
            }
            transform.localScale = new Vector3(szf, szf, szf);
        }
    }
}
