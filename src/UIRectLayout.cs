/*
 * Holds an offset for stretching this RectTransform vertically; the guarded block moves the bottom
 * edge down and the top edge up by offset.
 */
using UnityEngine;

public class UIRectLayout : MonoBehaviour
{
    public float offset = 132.0f;

    private void Start()
    {
        bool h = false;
        string iphoneX = SystemInfo.deviceModel;
        if (h)
        {
            var rectTransform = transform as RectTransform;
            rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, rectTransform.offsetMin.y - offset);
            rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x, rectTransform.offsetMax.y + offset);
        }
    }
}
