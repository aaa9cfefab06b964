/*
 * Animates a sprite from a start colour and scale to a finish colour and scale over a set
 * duration, reporting progress each frame through a callback. PlayAnim resets the timer and shows
 * the sprite, then Update interpolates until elapsed time passes the duration, when it hides the
 * sprite, reports progress 1 and stops.
 */
using System;
using UnityEngine;

public class ColorTransitionAnim : MonoBehaviour
{
    public float time;
    float timeCount;

    public Color startColor;
    public Color finishColor;

    public Vector3 startSize;
    public Vector3 finishSize;

    public bool playing = false;
    SpriteRenderer sr;

    /// <summary>
    /// Receives start index, target index and progress from 0 to 1, and is invoked on every playing
    /// frame without a null check, so it must be assigned before PlayAnim.
    /// </summary>
    public Action<int, int, float> changeColorAction;

    int m_startIndex;//开始纯色的序号
    int m_targetIndex;//目标纯色的序号

    float _stageSpeed;

    private void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
    }

    public void PlayAnim(int startIndex, int targetIndex, float stageSpeed)
    {
        _stageSpeed = stageSpeed;
        playing = true;
        timeCount = 0;
        m_startIndex = startIndex;
        m_targetIndex = targetIndex;

        sr.enabled = true;
        transform.localScale = startSize;
        sr.color = startColor;
    }

    public void Open()
    {
        playing = false;
        sr.enabled = false;
        this.gameObject.SetActive(true);
    }

    public void Close()
    {
        playing = false;
        this.gameObject.SetActive(false);
    }

    private void Update()
    {
        if (playing == false) return;

        timeCount += Time.deltaTime;
        if (timeCount > time)
        {
            sr.enabled = false;
            changeColorAction(m_startIndex, m_targetIndex, 1);
            playing = false;
        }
        else
        {
            // With time 0.5 and 0.25 seconds elapsed, t is 0.5, halfway between start and finish
            // values.
            float t = timeCount / time;
            sr.color = Color.Lerp(startColor, finishColor, t);
            transform.localScale = Vector3.Lerp(startSize, finishSize, t);
            changeColorAction(m_startIndex, m_targetIndex, t);
        }
    }
}
