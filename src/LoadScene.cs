/*
 * Wraps SceneManager loads by name, by build index, or by reloading the active scene's build
 * index, and passes stage restart and menu requests on to the Facade singleton.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadScene : MonoBehaviour
{
    public void LoadSceneByName(string name)
    {
        SceneManager.LoadScene(name);
    }
    public void LoadSceneByIndex(int index)
    {
        SceneManager.LoadScene(index);
    }
    public void ReloadScene()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
    public void RestartStage()
    {
        Facade.Instance.TryRestartStage();
    }
    public void Stage2MenuScene()
    {
        Facade.Instance.Stage2MenuScene();
    }
    public void Stage2MenuSceneAndEnergyReply()
    {
        Facade.Instance.OnStageSceneClickBackAndNoPlay();
    }
}
