/*
 * A tap anywhere on this panel starts play through Facade and then hides the panel. The quit
 * handler only sends a Back event through PushEventButton, tagged with the current stage, for
 * example p = stage_5 for stage ID 5.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

public class StartByWaitPlayerInputPanel : MonoBehaviour, IPointerClickHandler
{
  
    public void OnPointerClick(PointerEventData eventData) 
    {


        Facade.Instance.StartPlay();
        gameObject.SetActive(false);
    }
    
    public void OnClickQuit()
    {
        var eventName = PushEventButton.PushEventType.Back.ToString();
        Dictionary<string, string> valParameters = new Dictionary<string, string>();
        valParameters.Add("p", "stage_" + Facade.Instance.NowStageID);
        PushEventButton.PushEvent(eventName, valParameters);
    }
}
