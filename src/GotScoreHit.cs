using UnityEngine;

/// <summary>
/// Floating world-space text, such as the line stage's "Miss". It plays the scale and colour curves
/// once and returns to its pool (autoRecyle).
/// </summary>
public class GotScoreHit : ScaleAndColorAnim
{
    public GotScoreHit Show(Vector3 position, string text)
    {
        textMesh.text = text;
        PlayAnim(position, Quaternion.identity);
        return this;
    }
}
