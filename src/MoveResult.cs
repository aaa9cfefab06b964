/// <summary>
/// Result of one movement step of the line stage.
/// </summary>
public enum MoveResult
{
    Success,
    Miss,
    Fail,
    ChanageStage
}
