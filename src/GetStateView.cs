/*
 * Keeps a persistent object that, once a second while it stays active, logs a marker and calls the
 * native function _GetViewAndLog, which is linked into the app under "__Internal", the name for a
 * statically linked plugin.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class GetStateView : MonoBehaviour
{
    /// <summary>
    /// One cached WaitForSeconds is reused on every pass of the loop rather than being allocated
    /// each second.
    /// </summary>
    WaitForSeconds wait = new WaitForSeconds(1f);
    // Use this for initialization
    void Start()
    {
        DontDestroyOnLoad(gameObject);
        StartCoroutine(Test());
    }

    [DllImport("__Internal")]
    static extern bool _GetViewAndLog();

    System.Collections.IEnumerator Test()
    {
        while (gameObject.activeSelf)
        {
            yield return wait;
            Debug.Log("View=====");
            _GetViewAndLog();
        } 
    }
}
