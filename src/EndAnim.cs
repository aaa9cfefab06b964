using UnityEngine;

/// <summary>
/// The end of a normal stage: placed above the player, it pulls playerParent (which the player
/// follows) up into itself over playTime seconds, then tells the stage manager it has finished.
/// </summary>
public class EndAnim : MonoBehaviour
{
    [HideInInspector]
    public StageManager stageManager;
    public Transform playerParent;
    public float playTime = 2f;
    /// <summary>
    /// Where playerParent starts, relative to the end point; StageManager places this 15 above the player.
    /// </summary>
    public Vector3 startOffset = new Vector3(0, -15, 0);
    float timeCount;
    bool playing;

    public void StartPlay()
    {
        timeCount = 0;
        playing = true;
        playerParent.localPosition = startOffset;
    }

    void Update()
    {
        if (!playing)
        {
            return;
        }
        timeCount += Time.deltaTime;
        playerParent.localPosition = Vector3.Lerp(startOffset, Vector3.zero, timeCount / playTime);
        if (timeCount >= playTime)
        {
            playing = false;
            stageManager.OnEndAnimPlayEnd();
        }
    }
}
