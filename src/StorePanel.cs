/*
 * Builds the skin shop list and keeps the store widgets in sync. InitShowSkinButton creates one
 * button per skin config, positions it, registers it with Facade, and sets its owned, equipped,
 * diamond, free or paid state from PlayerData. Update toggles the VIP and first-buy widgets every
 * frame from Facade.IsVIP.
 */
using UnityEngine;
using UnityEngine.UI;

public class StorePanel : MonoBehaviour {

    public Transform skinParentNode;
    public Button ToBuyItemPanel;
    public Text ReviveNum;
    public GameObject FirstBuy;
    public GameObject ToVIP;

    public void ShowVipPanel()
    {
        Facade.Instance.ShowVipPanel(false, 1, string.Empty);
    }

    public void ShowBuyRevivePanel()
    {
        Facade.Instance.ShowBuyEnergyPanel();
    }

    void Start ()
    {

	}

    /// <summary>
    /// 显示皮肤相关按钮
    /// </summary>
    public void InitShowSkinButton(PlayerData playerData, SkinConfig.Data[] skinConfig)
    {
        GameObject costBtn = null;
        for (int i = 0; i < skinConfig.Length; i++)
        {

            //UI资源加载
            SkinConfig.Data skin = skinConfig[i];
            // Diamond and free skins share pfb_SkinButton, and money skins use pfb_SkinButtonVIP.
            switch (skinConfig[i].buyType)
            {
                case SkinConfig.SkinBuyType.Diamond:
                    costBtn = Resources.Load<GameObject>("pfb_SkinButton");
                    break;
                case SkinConfig.SkinBuyType.Free:
                    costBtn = Resources.Load<GameObject>("pfb_SkinButton");
                    break;
                case SkinConfig.SkinBuyType.Money:
                    costBtn = Resources.Load<GameObject>("pfb_SkinButtonVIP");
                    break;
            }
            GameObject skinButtonObj = GameObject.Instantiate(costBtn, skinParentNode);
            // The new instance's transform is stored on skin, and every later Find on this button
            // goes through it.
            skin.transform = skinButtonObj.transform;

            var diamond = skin.transform.Find("NoHaving/Diamond").gameObject;
            var free = skin.transform.Find("Free").gameObject;
            var money = skin.transform.Find("NoHaving/Money").gameObject;

            //名字设置
            skin.transform.Find("Name").GetComponent<LocalizationText>().key = skinConfig[i].name;
            skin.transform.Find("Name").GetComponent<Text>().text = SimpleLocalization.Instance.GetTextFixArabic(skinConfig[i].name);

            RectTransform skinRect = skin.transform as RectTransform;
            // Rows step down by 270 units per index from a top offset; for example, 10 skins put
            // index 0 at y = 2970 and index 9 at y = 540.
            skinRect.anchoredPosition3D = new Vector3(24f, 270f * (skinConfig.Length + 1 - i), 0);

            Image EquippedImage = skin.transform.Find("Having/Equipped").GetComponent<Image>();
            Text equippedText = skin.transform.Find("Having/Equipped").GetChild(0).GetComponent<Text>();

            //把皮肤给外边统一管理  给Facade那边用 
            skinParentNode.GetChild(i+4).gameObject.name = skinConfig[i].name;
            Facade.Instance.Skins.Add(skinParentNode.GetChild(i + 4).gameObject);
            //装饰皮肤UI
            GameObject skinObj = Facade.Instance.SkinUI(i);
            GameObject.Instantiate(skinObj, skinParentNode.GetChild(i + 4).Find("bg/Mask Layer"));

            // The stage marker is turned off on every button and turned back on only for the first
            // skin.
            skin.transform.Find("bg/StageImage/Image").gameObject.SetActive(false);
            skin.transform.Find("ID").GetComponent<Text>().text = skin.newid.ToString();
            if (i==0)
            {
                skin.transform.Find("bg/StageImage/Image").gameObject.SetActive(true);
            }

            //是否有该皮肤
            if (playerData.GetSkin(skinConfig[i].name) == 1)
            {
                skin.transform.Find("NoHaving").gameObject.SetActive(false);
                skin.transform.Find("Having").gameObject.SetActive(true);
                skin.transform.Find("Free").gameObject.SetActive(false);
                //是否是当前选择的皮肤
                if (Facade.Instance.GetSeleSkin() == skinConfig[i].name)
                {
                    //所有拥有的皮肤显示该UI  被选中的皮肤再显示装备框
                    skinParentNode.GetChild(i + 4).Find("Having").gameObject.SetActive(true);
                    EquippedImage.sprite = Facade.Instance.GetSprite("Rectangle 8");
                    equippedText.GetComponent<LocalizationText>().key = "Equipped";
                    equippedText.text = SimpleLocalization.Instance.GetTextFixArabic("Equipped");
                    // Color channels are written as 0–255 values divided by 255.
                    equippedText.color = new Color(236f / 255f, 231f / 255f, 238f / 255f);
                }
                else
                {
                    EquippedImage.sprite = Facade.Instance.GetSprite("icon_btn_bg");
                    equippedText.GetComponent<LocalizationText>().key = "Equip";
                    equippedText.text = SimpleLocalization.Instance.GetTextFixArabic("Equip");
                    equippedText.color = new Color(19f / 255f, 16f / 255f, 78f / 255f);
                }
            }
            else
            {
                //若没有该皮肤  显示购买按钮
                skin.transform.Find("Having").gameObject.SetActive(false);
                skin.transform.Find("NoHaving").gameObject.SetActive(true);

                int value = skinConfig[i].value;

                equippedText.GetComponent<LocalizationText>().key = "Equip";
                equippedText.text = SimpleLocalization.Instance.GetTextFixArabic("Equip");
                switch (skinConfig[i].buyType)
                {
                    case SkinConfig.SkinBuyType.Diamond:

                        diamond.SetActive(true);
                        free.SetActive(false);
                        money.SetActive(false);
                        // The price label sits under Diamond/Image/Num inside the diamond node.
                        diamond.transform.Find("Diamond/Image/Num").GetComponent<Text>().text = value.ToString();
                        skin.transform.Find("Free").GetComponent<Button>().onClick.AddListener(delegate () {
                          AdsEvent.ShowReward_SkinPanel_FreeSkin(skin.name,PushEventButton.AdButton.AD202_505_,skin.newid.ToString());
                            });
                        break;
                    case SkinConfig.SkinBuyType.Free:

                        skin.transform.Find("NoHaving").gameObject.SetActive(false);
                        skin.transform.Find("Having").gameObject.SetActive(false);
                        skin.transform.Find("Free").gameObject.SetActive(true);
                        skin.transform.Find("Free").GetComponent<Button>().onClick.AddListener(delegate () {
                            AdsEvent.ShowReward_SkinPanel_FreeSkin(skin.name, PushEventButton.AdButton.AD202_505_, skin.newid.ToString());
                        });
                        break;
                    case SkinConfig.SkinBuyType.Money:

                        skin.transform.Find("NoHaving").gameObject.SetActive(false);
                        skin.transform.Find("Having").gameObject.SetActive(false);
                        skin.transform.Find("Money").gameObject.SetActive(true);
                        skin.transform.Find("Free").gameObject.SetActive(false);
                        skin.transform.Find("Money").GetComponent<Button>().onClick.AddListener(delegate ()
                        {
                            // Opens the VIP panel with an id made of the sk_ prefix and skin.name.
                            Facade.Instance.ShowVipPanel(false,4,"sk_"+skin.name);
                        });
                        break;
                }

                // Only unowned skins can show the NewSkin marker.
                if (skinConfig[i].isnewskin)
                {
                    skin.transform.Find("NewSkin").gameObject.SetActive(true);
                }
            }

        }
        (skinParentNode as RectTransform).sizeDelta = new Vector2(1080, 270f * (skinConfig.Length + 3.5f) + 183f);
    }

  

    public void UpdateReviveConisText(int value)
    {
        // Shows the count against a fixed 40; for example, 12 shows as 12/40.
        ReviveNum.text = value + "/40";    }


    public void UnlockSkinUI(string skinname)
    {
        // Finds the button by the skin name assigned in InitShowSkinButton. Both the LockedIcon
        // and BuyButton children must exist, or the lookup yields null and the call throws;
        // Destroy removes them at the end of the frame.
        Transform trans = skinParentNode.Find(skinname);
        Destroy(trans.Find("LockedIcon").gameObject);
        Destroy(trans.Find("BuyButton").gameObject);
    }


    private void Update()
    {
        // Polled every frame: the VIP prompt shows for non-VIP players, and the first-buy widget
        // shows exactly when the VIP prompt is hidden.
        ToVIP.SetActive(!Facade.Instance.IsVIP());
        FirstBuy.SetActive(!ToVIP.activeSelf);
    }
}
