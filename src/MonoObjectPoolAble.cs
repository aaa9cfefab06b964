/*
 * Pooled component that returns itself through actRecycle, and does nothing if it is unset.
 */
using UnityEngine;

using System;

public class MonoObjectPoolAble : MonoBehaviour
{
    public Action actRecycle;

    public void Recycle()
    {
        if (actRecycle != null)
        {
            actRecycle();
        }
    }
}
