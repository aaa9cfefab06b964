using UnityEngine;

/// <summary>
/// Audio spectrum bands read by the visualiser cubes (ParamCube): eight bands of 0 to 1 in
/// _audioBand and the same bands smoothed in _bandBuffer. Nothing here reads the spectrum, so they
/// stay at 0.
/// </summary>
public class AudioQuan : MonoBehaviour
{
    public static float[] _audioBand = new float[8];
    public static float[] _bandBuffer = new float[8];
}
