/*
 * Once at start, this RectTransform grows taller when the screen, scaled to a width of 1080, is
 * taller than 1920, and it moves down by half of the added height.
 */
using UnityEngine;
using UnityEngine.UI;

public class FixRect4ScrollRect : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        float rate = 1080f / Screen.width;
        // Example: a 1080x2340 screen gives rate 1 and changeValue 420, so the height grows by 420
        // and y drops by 210, halved with integer division.
        int changeValue = (int)(Screen.height * rate) - 1920;
        if (changeValue > 0)
        {
            var rectTransform = transform as RectTransform;
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y + changeValue);
            rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, rectTransform.localPosition.y - changeValue / 2, rectTransform.localPosition.z);
        }
    }
}
