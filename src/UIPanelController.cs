/*
 * MonoBehaviour with one public method that writes a fixed integer to the Unity console.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPanelController : MonoBehaviour
{
    public void DebugLog2()
    {
        Debug.Log(233);
    }
}
