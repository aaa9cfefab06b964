/*
 * Controls one skin entry in a store list. Start gets the entry's order from Facade using its
 * label key and caches the mask layer. Each frame, Update hides the mask once the parent list has
 * scrolled past a threshold based on that order, or while the store panel shows. ChanggePlayer
 * marks the selected skin as Equipped and resets every other skin in Facade.Skins to Equip.
 * BuySkinByDiamond spends diamonds, unlocks the skin and sends an Unlock event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SkinManger : MonoBehaviour
{
    int id;
    GameObject mask;
    // Start is called before the first frame update
    void Start()
    {
        // id is the order Facade returns for the first child's LocalizationText key, and Update
        // uses it in its scroll threshold.
        id = Facade.Instance.Skinnum(transform.GetChild(0).GetComponent<LocalizationText>().key);//获取Order
        mask = transform.Find("bg/Mask Layer").gameObject;
        
    }
    public void ChanggePlayer(bool changged)
    {
        for (int i = 0; i < Facade.Instance.Skins.Count; i++)
        {
            // Matching is by GameObject name against each entry in Facade.Skins.
            if (gameObject.name== Facade.Instance.Skins[i].name)
            {
               changged = !EventSystem.current.currentSelectedGameObject.GetComponent<Toggle>().isOn;
                Image img = EventSystem.current.currentSelectedGameObject.GetComponent<Image>();
                Text _Text = EventSystem.current.currentSelectedGameObject.transform.GetChild(0).GetComponent<Text>();
                img.sprite = Facade.Instance.GetSprite("Rectangle 8");
                EventSystem.current.currentSelectedGameObject.transform.GetChild(0).GetComponent<LocalizationText>().key = "Equipped";
                _Text.text = SimpleLocalization.Instance.GetTextFixArabic("Equipped");
                // The equipped label colour is RGB 236, 231, 238 scaled to the 0 to 1 range.
                _Text.color = new Color(236 / (float)255, 231 / (float)255, 238 / (float)255);

                // The choice is stored through Facade under the Name child's localization key.
                Facade.Instance.SetSelectSkin(transform.Find("Name").GetComponent<LocalizationText>().key);
               
                EventSystem.current.currentSelectedGameObject.GetComponent<Toggle>().enabled = false;//切换到选择状态，按钮不可点击
            }
            else
            {
                // Each other skin's Having/Equipped button gets back the icon_btn_bg sprite, the
                // "Equip" key and text, colour RGB 19, 16, 78 and an enabled Toggle, so it can be
                // chosen again.
                Facade.Instance.Skins[i].transform.Find("Having/Equipped").GetComponent<Image>().sprite = Facade.Instance.GetSprite("icon_btn_bg");
                Facade.Instance.Skins[i].transform.Find("Having/Equipped").GetChild(0).GetComponent<LocalizationText>().key = "Equip";
                Facade.Instance.Skins[i].transform.Find("Having/Equipped").GetChild(0).GetComponent<Text>().text = SimpleLocalization.Instance.GetTextFixArabic("Equip");
                Facade.Instance.Skins[i].transform.Find("Having/Equipped").GetChild(0).GetComponent<Text>().color = new Color(19 / (float)255, 16 / (float)255, 78 / (float)255);
                    Facade.Instance.Skins[i].transform.Find("Having/Equipped").GetComponent<Toggle>().enabled = true;//打开按钮
            }
        }
    }
    public void BuySkinByDiamond(int price)
    {
        // The purchase runs only when Facade allows the price. DiamondUP(-price) then takes the
        // diamonds off.
        if (Facade.Instance.CheckBuyWithDiamond(price)) {
            Facade.Instance.DiamondUP(-price);

            var parent = EventSystem.current.currentSelectedGameObject.transform.parent.parent;
            string skinID = transform.Find("Name").GetComponent<LocalizationText>().key;

            string skinOrderNum = transform.Find("ID").GetComponent<Text>().text;
            // Hides the parent of the clicked buy button once the purchase goes through.
            EventSystem.current.currentSelectedGameObject.transform.parent.gameObject.SetActive(false);
            // Unlocks the skin by the text of its ID child and sends that same text as "skin" in
            // the Unlock event.
            Facade.Instance.UnlockSkinSuccess(skinOrderNum);
            string eventType = PushEventButton.PushEventType.Unlock.ToString();
            Dictionary<string, string> payload = new Dictionary<string, string>() { { "skin", skinOrderNum } };
            PushEventButton.PushEvent(eventType, payload);

        }
        else
        {
            // Without enough diamonds, the diamond purchase panel opens instead.
            Facade.Instance.ShowBuyDiamondPanel();
        }
    }
    // Update is called once per frame
    void Update()
    {
        // The threshold grows by 270 per order step: id 0 gives 920 and id 2 gives 1460. The
        // parent must be a RectTransform, or the cast yields null and this line throws.
        if ((transform.parent as RectTransform).anchoredPosition.y > 920 + 270 * id|| Facade.Instance.IsShowStorePanel())
        {
          mask.SetActive(false);
        }
        else
        {
         mask.SetActive(true);
        }
        
    }
}
