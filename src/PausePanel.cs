/*
 * Pause menu whose Continue button resumes play and whose Quit button returns to the menu scene.
 * Each button first logs an event and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class PausePanel : MonoBehaviour
{
    public Text progressText;

    // Start is called before the first frame update
    void Start()
    {
        // Buttons are found by child object name, so renaming ContinueButton or QuitButton breaks
        // this wiring.
        transform.Find("ContinueButton").GetComponent<Button>().onClick.AddListener(()=> {
            PushEventButton.PushEvent(PushEventButton.PushEventType.Click_Pause_Continue.ToString());
            gameObject.SetActive(false);
            Facade.Instance.Continue();
        });

        transform.Find("QuitButton").GetComponent<Button>().onClick.AddListener(() => {
            PushEventButton.PushEvent(PushEventButton.PushEventType.Click_Pause_Quit.ToString());
            gameObject.SetActive(false);
            Facade.Instance.Stage2MenuScene();
        });

    }

    public void Update()
    {
        // Escape acts like Quit but sends no event.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            gameObject.SetActive(false);
            Facade.Instance.Stage2MenuScene();
        }
    }
}
