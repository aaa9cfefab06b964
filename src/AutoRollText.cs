/*
 * Scrolls a text rect back and forth inside a view rect when the text is wider, reversing at each
 * end after a pause of stopTime seconds, and stops and resets once the text fits again.
 */
using UnityEngine;

public class AutoRollText : MonoBehaviour
{
    public RectTransform view;
    public RectTransform text;
    public float speed;
    public bool roll;
    public int dir = 1; //1right -1left
    public float stopTime = 0.5f;

    float timeCount = -1;
    private void Update()
    {
        timeCount -= Time.deltaTime;
        if(timeCount > 0)
        {
            return;
        }

        if (roll)
        {
            // Text fits now, so it snaps back and stops; dir -1 makes the next roll start
            // leftward.
            if(view.sizeDelta.x > text.sizeDelta.x)
            {
                text.anchoredPosition = Vector3.zero;
                roll = false;
                dir = -1;
                return;
            }

            Vector2 pos = text.anchoredPosition;
            pos.x += dir * speed * Time.deltaTime;
            if(dir == -1)
            {
                // E.g. view 200 wide and text 300 wide: leftward travel ends once pos.x drops
                // below -100.
                if(pos.x + text.sizeDelta.x < view.sizeDelta.x)
                {
                    dir = 1;
                    timeCount = stopTime;
                }
            }
            else
            {
                if(pos.x > 0)
                {
                    dir = -1;
                    timeCount = stopTime;
                }
            }
            // The position from the crossing step is kept, so the text can overshoot by up to one
            // frame's move.
            text.anchoredPosition = pos;
        }
        else
        {
            if(view.sizeDelta.x < text.sizeDelta.x)
            {
                roll = true;
                text.anchoredPosition = Vector3.zero;
                dir = -1;
            }
        }
    }
}
