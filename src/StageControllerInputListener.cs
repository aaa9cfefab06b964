using UnityEngine;
using UnityEngine.EventSystems;

// Runs after the default-order scripts, the EventSystem among them, so a touch has already moved
// the selection (onto a pressed button, or off it for a press elsewhere) when Update reads it.
[DefaultExecutionOrder(1)]
public class StageControllerInputListener : MonoBehaviour
{
    /// <summary>
    /// Sends the first touch to the facade unless a UI element is selected.
    /// </summary>
    EventSystem eventSystem;

    bool down;
    // Start is called before the first frame update
    void Start()
    {
        transform.Find("Root/PauseButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => { Facade.Instance.ShowPausePanelAndPasue(); });
        eventSystem = EventSystem.current;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.touchCount != 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                // A touch is ignored while a UI element is selected, so a tap on a button does not
                // count as game input.
                if (eventSystem.currentSelectedGameObject == null)
                {
                    down = true;
                    Facade.Instance.HandleStageInput(Input.GetTouch(0).position);

                }
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
            {
                // End is only sent for a touch whose start was sent, so each end matches one
                // start.
                if (down)
                {
                    down = false;
                    Facade.Instance.HandleStageInputEnd();
                }
            }
        }
    }
}
