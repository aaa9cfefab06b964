using UnityEngine.UI;

/// <summary>
/// An invisible Graphic: it draws nothing but is a raycast target, so it catches touches over an
/// area (the preview area of a song card).
/// </summary>
public class Empty4Raycast : MaskableGraphic
{
}
