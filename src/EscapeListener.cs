/*
 * Invokes the UnityEvent assigned in the inspector on every frame the Escape key goes down.
 */
using UnityEngine;
using UnityEngine.Events;
/// <summary>
/// 通用的感应Escape键的工具
/// </summary>
public class EscapeListener : MonoBehaviour
{
    public UnityEvent action;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log(11);
            action.Invoke();
        }
    }
}
