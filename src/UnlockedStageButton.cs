/*
 * Button for one unlocked stage. Show stores the stage id and fills in the name, author and cover
 * image. The child PlayButton's click hides the unlock panel, asks Facade to start that stage from
 * the menu and pushes two events.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UnlockedStageButton : MonoBehaviour
{
    private string stageName;
    private int id;

    [SerializeField]
    private Text stageNameText;
    [SerializeField]
    private Text authorText;
    [SerializeField]
    private Image image;

    private void Start()
    {
        // The path is relative to this object; if UnLockPanel/PlayButton is missing, Find returns
        // null and the GetComponent call throws.
        transform.Find("UnLockPanel/PlayButton").GetComponent<Button>().onClick.AddListener(OnClickPlay);
    }

    public void OnClickPlay()
    {
        Facade.Instance.HideStageUnlockPanel();
        // The returned flag tells whether there was energy to play, and it becomes "1" or "0" in
        // the second event.
        bool hasEnergy = Facade.Instance.OnMenuSceneClickPlay(id,true,"PLAY");
        
        var eventName = PushEventButton.PushEventType.NewPlay.ToString();
        var valParameters = new System.Collections.Generic.Dictionary<string, string>();
        valParameters.Add("p", "208");
        valParameters.Add("sid", id.ToString());
        valParameters.Add("u", Facade.Instance.GetUserInfo);
        PushEventButton.PushEvent(eventName, valParameters);
        // For example, id 12 with energy gives the event name 208_P_12 with value "1".
        PushEventButton.PushEvent("208_P_" + id, hasEnergy ? "1" : "0", string.Empty, PushEventButton.PushEventType.Play.ToString());
    }

    /// <summary>
    /// Must run before OnClickPlay so that id refers to this stage; until then id stays 0.
    /// </summary>
    public void Show(int id, string stageName,string author,Sprite musicImage)
    {
        this.id = id;
        this.stageName = stageName;

        stageNameText.text = stageName;
        authorText.text = author;
        gameObject.SetActive(true);

        image.sprite = musicImage;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
