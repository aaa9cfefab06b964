/// <summary>
/// Game modes declared in this order: Endless, Normal and CupMode.
/// </summary>
public enum GameMode
{
    Endless,
    Normal,
    CupMode
}
