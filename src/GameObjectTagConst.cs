/// <summary>
/// Unity tag names kept as string constants: StageTransition and Crown.
/// </summary>
public static class GameObjectTagConst
{
    public const string StageTransition = "StageTransition";
    public const string Crown = "Crown";
}
