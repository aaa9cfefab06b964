/*
 * Shows a reward popup for an obtained item. Show hides every hint layout, sets the text, icon and
 * count for the item type, and activates one entry of goods chosen by type and amount. close hides
 * that same entry and the panel, then runs the stored callback. The index is kept in goodsid
 * between the two calls, so Show must run before close.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 隐藏奖励面板
/// 
/// </summary>
public class CongratulationPanel : MonoBehaviour {
    private Image image;
    private Text congratulationText;
    private Button button;

    private Image icon;
    private Text GetNum;

    public Text hintText2;

    public GameObject infinite;

    public GameObject hintType2x2Icon;
    private int goodsid;

    /// <summary>
    /// Indexed by goodsid values 0 to 7, so it needs at least eight entries in the order that Show
    /// assigns them.
    /// </summary>
    public List<GameObject> goods = new List<GameObject>();

    public Sprite sprManyDiamond;
    public Sprite sprsomediamond;
    public Sprite sprManyHeart;
    public Sprite sprsomeheart;
    public Sprite removeAd;

    [SerializeField]
     private ItemGetData data;//道具获得数据
    

    /// <summary>
    /// 检测类型数组
    /// </summary>
    public GameObject[] hintTypeArray;
    
    /// <summary>
    /// 关闭后执行的方法
    /// </summary>
    private System.Action OnCloseAction;

    private void Awake()
    {
        // The child paths are fixed, and Awake throws if the object lacks GetIconBig,
        // CongratulationText or the HintType1 children.
        image = transform.Find("GetIconBig").GetComponent<Image>();
        congratulationText = transform.Find("CongratulationText").GetComponent<Text>();
        icon = transform.Find("HintType1/GetIconSmall").GetComponent<Image>();
        GetNum = transform.Find("HintType1/GetNum").GetComponent<Text>();
    }


    private bool canShowDoubleReward = true;

    /// <summary>
    /// 显示取得物品祝贺面板
    /// </summary>

    public void Show(ItemGetData data, bool canShowDoubleReward, System.Action OnCloseAction)
    {
        // Every Show starts from a blank state: the infinite marker, all hint layouts and the 2x2
        // icon are hidden before the type branch turns its own layout on.
        infinite.gameObject.SetActive(false);
        // Replaces any earlier callback, so only the latest one runs on close.
        this.OnCloseAction = OnCloseAction;

        foreach (var obj in hintTypeArray)
        {
            obj.SetActive(false);
        }
        hintType2x2Icon.SetActive(false);

        this.canShowDoubleReward  = canShowDoubleReward;
        
        gameObject.SetActive(true);

        this.data = data;
        switch (data.type)
        {
            case ItemType.Diamond:
                goodsid = 3;
                // Amount thresholds pick the smaller or larger pack entry: 459 diamonds gives
                // goodsid 2 and 460 gives 3. Below 90 energy gives 0, and 90 or more gives 1.
                if (data.value<460)
                {
                    goodsid = 2;
                }
                congratulationText.text = "DIAMOND";
                icon.sprite = Facade.Instance.GetSprite("Icon_Diamond");
                GetNum.text = data.value.ToString();

                hintTypeArray[0].SetActive(true);
                break;
            case ItemType.Energy:
                 goodsid = 1;
                image.sprite = sprManyHeart;
                if (data.value < 90)
                {
                    goodsid = 0;
                }
                
                congratulationText.text = "ENERGY";
                icon.sprite = Facade.Instance.GetSprite("icon_topbar_hearts");
                GetNum.text = data.value.ToString();

                hintTypeArray[0].SetActive(true);
                break;
            case ItemType.Revive:
                goodsid = 4;
                congratulationText.text = "REVIVE";
                icon.sprite = Facade.Instance.GetSprite("icon_topbar_hearts 1");
                GetNum.text = data.value.ToString();

                hintTypeArray[0].SetActive(true);
                break;
            case ItemType.InfRevive:
                goodsid = 5;
                congratulationText.text = "REVIVE";
                icon.sprite = Facade.Instance.GetSprite("icon_topbar_hearts 1");
                // The unlimited types show a fixed duration label instead of data.value.
                GetNum.text = "1h";

                hintTypeArray[0].SetActive(true);
                break;
            case ItemType.InfHeart:
                goodsid = 6;
                congratulationText.text = "ENERGY";
                icon.sprite = Facade.Instance.GetSprite("icon_topbar_hearts");
                GetNum.text = "24h";

                hintTypeArray[0].SetActive(true);
                break;
            // RemoveAD uses the second hint layout with localized text instead of an icon and a
            // count.
            case ItemType.RemoveAD:
                goodsid = 7;
                hintTypeArray[1].SetActive(true);
                hintText2.text = SimpleLocalization.Instance.GetTextFixArabic("Remove Pop-up ADs");
                
                break;
            default:
                break;
        }

        // A type with no case leaves goodsid unchanged, so the entry from the previous Show, or
        // entry 0 on the first call, is activated.
        goods[goodsid].SetActive(true);

    }



    /// <summary>
    /// 关闭面板
    /// </summary>
    public void close()
    {
        // Hides the entry that Show activated, so the next Show starts with no goods entry left
        // on.
        goods[goodsid].SetActive(false);
        gameObject.SetActive(false);

        if (OnCloseAction != null)
        {
            OnCloseAction();
        }
    }
}
