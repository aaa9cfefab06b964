/*
 * A mission entry in the UI. Init finds the bonus button, slider and label by child path and shows
 * the reward icon. Progress updates are clamped to the target, and claiming is enabled once the
 * target is reached and the bonus is not yet claimed. Claiming grants bonusData through Facade,
 * saves the claimed state under MissionName and disables the button. MissionLoginReward only
 * forwards to the base.
 */
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;
using Firebase.Messaging;


public class Mission : MonoBehaviour
{
    [SerializeField]
    //目标进度
    protected int targetProssage; 
    protected int nowProssage;
    protected Slider slider;
    protected Button getBonusButton;
    protected Text prossageText;

    public ItemGetData bonusData;
    public bool got;

    [HideInInspector]
    public string MissionName;
    /// <summary>
    /// MissionName must be set before the claim button is pressed, since the listener saves under
    /// it; each Init call adds one more listener.
    /// </summary>
    public virtual void Init(int prossage, bool got)//进度值
    {
        this.got = got;
        getBonusButton = transform.Find("GetBonusButton").GetComponent<Button>();
        getBonusButton.onClick.AddListener(() => {
            Facade.Instance.GetItem(bonusData);
            this.got = true;
            Facade.Instance.SaveMissionGotState(MissionName);
            OnGotBonusFinish();
        });
        slider = transform.Find("Prossage").GetComponent<Slider>();
        prossageText = transform.Find("Prossage/ProssageText").GetComponent<Text>();
        transform.Find("GetBonusButton/TextNum").GetComponent<Text>().text = bonusData.value.ToString();
        switch (bonusData.type)
        {
            case ItemType.Diamond:
                transform.Find("GetBonusButton/Icon").GetComponent<Image>().sprite = Facade.Instance.GetSprite("Icon_Diamond");
                break;
            case ItemType.Energy:
                transform.Find("GetBonusButton/Icon").GetComponent<Image>().sprite = Facade.Instance.GetSprite("icon_topbar_hearts"); ;
                break;
            default:
                break;
        }
        UpdateProssage(prossage);
    }

    public void UpdateProssage(int value)
    {
        // Values at or past the target are clamped, so 12 against a target of 10 shows 10/10 with
        // the slider at 1; lower values never disable the button here.
        if (value >= targetProssage)
        {
            value = targetProssage;
            if (!got)
            {
                getBonusButton.interactable = true;
            }
        }
        //当前进度
        nowProssage = value;
        slider.value = (float)nowProssage / (float)targetProssage;
        prossageText.text = nowProssage + "/" + targetProssage;
    }

    public void ProssageUP(int value)
    {
        // Adds to the stored progress, which is already clamped; a negative value lowers it.
        int newValue = nowProssage + value;
        UpdateProssage(newValue);
    }

    protected virtual void OnGotBonusFinish()
    {
        getBonusButton.interactable = false;
    }
}

/// <summary>
/// 登录奖励
/// </summary>
public class MissionLoginReward:Mission
{
    protected override  void OnGotBonusFinish()
    {
        base.OnGotBonusFinish();
    }

    public override void Init(int prossage, bool got)
    {
        base.Init(prossage, got);
    }
}
