/*
 * Caches this RectTransform's edge offsets in Awake, so that Start's guarded block can inset both
 * vertical edges by offset from those originals.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRootSetup : MonoBehaviour
{

    private Vector2 minOffset;
    private Vector2 maxOffset;
    public float offset = 88.0f;
    void Awake()
    {
        var rectTransform = transform as RectTransform;
        minOffset = rectTransform.offsetMin;
        maxOffset = rectTransform.offsetMax;
    }
    /// <summary>
    /// Resets offset to 88 on each Start, replacing any Inspector value. With original offsets of
    /// 0, the block gives a bottom of 88 and a top of -88.
    /// </summary>
    public void Start()
    {
        offset = 88.0f;
        bool h = false;
        string iphoneX = SystemInfo.deviceModel;
        if (h)
        {
            var rectTransform = transform as RectTransform;
            rectTransform.offsetMin = new Vector2(minOffset.x, minOffset.y + offset);
            rectTransform.offsetMax = new Vector2(maxOffset.x, maxOffset.y - offset);
        }
    }
}
