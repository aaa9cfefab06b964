/*
 * Enables a canvas for at most five seconds: Show turns on both it and this component, Update
 * counts down and hides both, and Close hides them at once.
 */
using UnityEngine;

public class BlockRaycastPanel : MonoBehaviour
{
    public float timeCount;
    public Canvas canvas;

    public void Show()
    {
        enabled = true;
        canvas.enabled = true;
        timeCount = 5;
    }

    void Update ()
    {
        timeCount -= Time.deltaTime;
        if (timeCount < 0)
        {
            enabled = false;
            canvas.enabled = false;
        }
    }

    public void Close()
    {
        enabled = false;
        canvas.enabled = false;
    }
}
