/*
 * Fills one comeback-panel entry with a stage's name, author, artwork and a fixed price label; a
 * play click closes the comeback panel, starts that stage and pushes a new-play event tagged with
 * the stage id and user info.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ComebackPanelUnlockedStageButton : MonoBehaviour
{

    private string stageName;
    private int id;
    [SerializeField] Text stageNameText;
    [SerializeField] Text authorText;
    [SerializeField] Image image;
    [SerializeField] Text price;

    public static string storePrice = "$ 3.99";

    void Start()
    {
        // The button is found by its child path, so renaming UnLockPanel or PlayButton makes Find
        // return null and this line throw.
        transform.Find("UnLockPanel/PlayButton").GetComponent<Button>().onClick.AddListener(OnClickPlay);
    }

    public void OnClickPlay()
    {
        Facade.Instance.CloseOldComebackPanel();
        Facade.Instance.OnMenuSceneClickPlay(id, true, "PLAY");
        PushEventButton.PushEvent(PushEventButton.PushEventType.NewPlay.ToString(), new Dictionary<string, string> { { "p", "oldUserP" }, { "sid", id.ToString() }, { "u", Facade.Instance.GetUserInfo } });
    }

    public void Show(int id, string stageName, string author, Sprite musicImage)
    {
        this.id = id;
        this.stageName = stageName;
        stageNameText.text = stageName;
        authorText.text = author;
        this.gameObject.SetActive(true);
        image.sprite = musicImage;
        this.price.text = storePrice;
    }
    public void Hide()
    {
        this.gameObject.SetActive(false);
    }
}
