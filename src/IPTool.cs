/*
 * Looks up the device's country code from ip-api.com's JSON endpoint and reports it through a
 * callback. Instance lazily creates a persistent GameObject to host the coroutine, and
 * GetCountryCode starts TaskGetCountryCode on it. The task parses the reply into IPJsonData and
 * calls the action with true and the code, or with false and the literal string "null" on a
 * network or parse error.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IPTool : MonoBehaviour
{
    static bool inited = false;
    static IPTool _ins = null;
    public static IPTool Instance
    {
        get
        {
            // Creation is guarded by the inited flag rather than a null check, so an instance is
            // built at most once.
            if (!inited)
            {
                _ins = new GameObject("IPTool").AddComponent<IPTool>();
                inited = true;
                DontDestroyOnLoad(_ins.gameObject);
            }
            return _ins;

        }
    }
    public static void GetCountryCode(System.Action<bool, string> action)
    {
        Instance.StartCoroutine(Instance.TaskGetCountryCode(action));
    }
    IEnumerator TaskGetCountryCode(System.Action<bool, string> action)

    {
        WWW www = new WWW("http://ip-api.com/json/");
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            try
            {
                if (Facade.LogEnabled)
                {
                    Debug.LogWarning("GetCountryCodeText:" + www.text);
                }
                var data = JsonUtility.FromJson<IPJsonData>(www.text);
                string onlyCountryCode = data.countryCode;
                if (Facade.LogEnabled)
                {
                    Debug.LogWarning("CountryCode :" + onlyCountryCode);
                }
                // The action runs inside the try, so an exception thrown by the callback also
                // reaches the catch and triggers a second call with false.
                action(true, onlyCountryCode);
            }
            catch
            {
                Debug.LogWarning("IPJsonData FromJson Failed");
                action(false, "null");

            }
        }
        else
        {
            action(false, "null");
        }

    }
}
