/// <summary>
/// A child of the line stage's beat-point parent that gives its beat points, in beat order.
/// </summary>
public interface IBeatPointFinder
{
    BeatPoint[] FindBeatPoints();
}
