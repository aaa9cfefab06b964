/*
 * Animates a pooled burst of sprites: Awake stores each sprite's local start position, Play sets
 * the horizontal direction and restarts the clock, and Update tints every sprite from gradient and
 * pushes it out along its right vector, x flipped by rightDir, until maxTime passes and the object
 * is recycled.
 */
using UnityEngine;

public class BurstSpreadBySprireAndRight : MonoObjectPoolAble
{
    public float time;
    public float maxTime;
    public float distance;
    public SpriteRenderer[] srArray;
    public float rightDir;
    public AnimationCurve distanceCurve;
    public Gradient gradient;
    Vector3[] startPos;
    public void Awake()
    {
        startPos = new Vector3[srArray.Length];
        for (int i = 0; i != startPos.Length; i++)
        {
            startPos[i] = srArray[i].transform.localPosition;
        }
    }
    public void Play(float rightDir)
    {
        this.rightDir = rightDir;
        time = 0f;
    }

    void Update()
    {
        if (time < maxTime)
        {
            time += Time.deltaTime;
            // t can pass 1 slightly on the last frame, when Recycle runs; Update then idles until
            // Play resets time.
            var t = time / maxTime;

            for (int i = 0; i != srArray.Length; i++)
            {
                srArray[i].color = gradient.Evaluate(t);
                var right = srArray[i].transform.right;
                right.x *= rightDir;
                srArray[i].transform.localPosition = startPos[i] + right * distance * distanceCurve.Evaluate(t);
            }
            if (time > maxTime)
            {
                Recycle();
            }
        }
    }

    public bool isPlaying
    {
        get
        {
            return time < maxTime;
        }
    }
}
