/*
 * Loads the scene named Setup when LoadSetupScene is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSetupSceneButton : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }

    public void LoadSetupScene()
    {
        Debug.Log("LoadSetupScene");
        SceneManager.LoadScene("Setup");
    }
}
