/*
 * Initialises Bugly crash reporting on Awake and keeps the object alive across scene loads.
 */
using UnityEngine;

public class BuglySetup : MonoBehaviour
{
    void Awake()
    {
        BuglyAgent.InitWithAppId("YOUR_BUGLY_APP_ID");
        BuglyAgent.EnableExceptionHandler ();
        DontDestroyOnLoad(gameObject);
        Debug.Log("BuglyInited");
    }
}
