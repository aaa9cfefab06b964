/*
 * Keeps this RectTransform's sizeDelta 100 wider and 50 taller than the target's, set in Start and
 * reapplied in Update only when the target's sizeDelta changes.
 */
using UnityEngine;

public class CopyTargetSize : MonoBehaviour
{
    public RectTransform target;
    RectTransform myT;
    Vector2 size;

    // Use this for initialization
    void Start()
    {
        myT = transform as RectTransform;
        size = target.sizeDelta;
        myT.sizeDelta = size + new Vector2(100, 50);
    }

    // Update is called once per frame
    void Update()
    {
        if (target.sizeDelta != size)
        {
            size = target.sizeDelta;
            myT.sizeDelta = size + new Vector2(100, 50);
        }
    }
}
