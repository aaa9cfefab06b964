using UnityEngine;

/// <summary>
/// Keeps this object's sizeDelta equal to the target's. It must sit on a UI object, because the
/// RectTransform cast is not checked.
/// </summary>
public class CopyRectTransformSize : MonoBehaviour
{
    public RectTransform target;
    RectTransform myT;
    Vector2 size;

    // Use this for initialization
    void Start()
    {
        myT = transform as RectTransform;
        size = target.sizeDelta;
        myT.sizeDelta = size;
    }

    // Update is called once per frame
    void Update()
    {
        // The size is only written when the target has changed since the last frame.
        if (target.sizeDelta != size)
        {
            size = target.sizeDelta;
            myT.sizeDelta = size;
        }
    }
}
