/*
 * Fades a black Image using alpha from curve a over time, scaled by stageSpeed. It holds at the
 * midpoint until Facade reports the transition finished, then plays the second half and
 * deactivates itself. It also resets and deactivates when the stage manager is off.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class StageTransitionAnim : MonoBehaviour
{
    public float time;
    public AnimationCurve a;

    float timeCount;

    Image image;

    Color color = Color.black;

    void Start()
    {
        image = GetComponent<Image>();
    }

    void Update()
    {
        if(!Facade.Instance.StageManagerEnabled())
        {
            timeCount = 0;
            gameObject.SetActive(false);
        }

        timeCount += Time.deltaTime * StageManager.stageSpeed;

        // With time 1, the fade holds at 0.5 until StageTransitionFinish becomes true.
        if (timeCount / time > 0.5f && !Facade.Instance.StageTransitionFinish)
        {
            timeCount = time * 0.5f;

        }

        float tc = timeCount / time;
        if (tc < 1)
        {
            color.a = a.Evaluate(timeCount / time);
        }
        else
        {
            timeCount = 0;
            gameObject.SetActive(false);
        }
        image.color = color;
    }
}
