using UnityEngine;

/// <summary>
/// Movement tuning shared by every line stage, copied into BreakLineStageController.Initialize.
/// </summary>
[CreateAssetMenu(menuName = "LineStageMoveParams")]
public class LineStageMoveParams : ScriptableObject
{
    /// <summary>
    /// x offset from the centre line over the turn, as a share of PathLenX: 0 at the start, 1 at the end.
    /// </summary>
    public AnimationCurve TurnXPath;
    public float PathLenX;
    public float SprintAngle;
    public float PathRunTime;
    public float UpSpeed;
    public float SprintSpeed;
    public LayerMask HitLayerMask;
}
