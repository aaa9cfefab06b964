using UnityEngine;

/// <summary>
/// A newly unlocked stage as the unlock panels show it.
/// </summary>
public class UnlockStageParam
{
    public int id;
    public string stageName;
    public string author;
    public Sprite sprite;
}
