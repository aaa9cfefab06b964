/*
 * Keeps a persistent object that starts the Facebook SDK when asked. Init calls FB.Init the first
 * time and only FB.ActivateApp after that, and the init callback activates the app only if
 * initialization succeeded.
 */
using Facebook.Unity;
using UnityEngine;
public class FacebookSetup : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
    public void Init()
    {
        if (!FB.IsInitialized)
        {
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            FB.ActivateApp();
        }
    }

    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            Debug.Log("Facebook IsInitialized");
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    private void OnHideUnity(bool isGameShown)
    {
        Debug.Log(string.Format("Success Response: OnHideUnity Called {0}\n", isGameShown));
    }
}
