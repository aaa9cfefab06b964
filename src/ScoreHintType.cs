/// <summary>
/// How good a hit was. GREAT and PERFECT both show the perfect hint.
/// </summary>
public enum ScoreHintType
{
    NORMAL,
    NOT_BAD,
    GREAT,
    PERFECT
}
