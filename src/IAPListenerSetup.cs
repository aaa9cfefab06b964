/*
 * Turns completed Unity IAP purchases into in-game rewards through Facade, chosen by product id.
 * Each product has a plain id and a "new_" prefixed id that grant the same reward, and the "x2"
 * ids grant doubled amounts. Counted goods go to the heart, diamond and revive handlers, while
 * timed or flag items go through GetItem, some with a callback that closes the popup they were
 * bought from.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using Firebase.Analytics;
using System.Collections.Generic;

public class IAPListenerSetup : MonoBehaviour
{
    /// <summary>
    /// "None" means no remove-ads panel is recorded; any other value names the panel for the
    /// analytics event, and it is reset to "None" after one use.
    /// </summary>
    public static string ClickRemoveAdPanel = "None";

    //purchase完成时调用.
    public void OnPurchaseComplete(Product p)
    {
        Debug.Log("OnPurchaseComplete : " + p.definition.id);

        #region Facade购买事件
        // An id that matches no case grants nothing.
        switch (p.definition.id)
        {
            case "40hearts":
            case "new_40hearts":
                Facade.Instance.OnBuyHeartFinish(40);
                break;
            case "90hearts":
            case "new_90hearts":
                Facade.Instance.OnBuyHeartFinish(90);
                break;
            case "24h_infinite_hearts":
            case "new_24h_infinite_hearts":
                // A single infinite-hearts item; the x2 product below passes a value of 2.
                Facade.Instance.GetItem(new ItemGetData() { type = ItemType.InfHeart, value = 1 }, true, false, null);
                break;
            case "200diamonds":
            case "new_200diamonds":
                Facade.Instance.OnBuyDiamondFinish(200);
                break;
            case "460diamonds":
            case "new_460diamonds":
                Facade.Instance.OnBuyDiamondFinish(460);
                break;
            case "1000diamonds":
            case "new_1000diamonds":
                Facade.Instance.OnBuyDiamondFinish(1000);
                break;
            case "30revive":
            case "new_30revive":
                Facade.Instance.OnBuyReviveFinish(30);
                break;
            case "50revive":
            case "new_50revive":
                Facade.Instance.OnBuyReviveFinish(50);
                break;
            case "70revive":
            case "new_70revive":
                Facade.Instance.OnBuyReviveFinish(70);
                break;
            case "remove_popup_ad":
            case "new_remove_popup_ad":
            case "new_remove_popup_ad_50off":
                // When a panel is recorded, a RemoveAds event is pushed with that panel under key
                // "p", and the grant gets a callback that closes the remove-ads popup.
                if(ClickRemoveAdPanel!="None")
                {
                    PushEventButton.PushEvent(PushEventButton.PushEventType.RemoveAds.ToString(), new Dictionary<string, string> { { "p", ClickRemoveAdPanel } });
                    Facade.Instance.GetItem(new ItemGetData() { type = ItemType.RemoveAD, value = 1 }, true, false, Facade.Instance.CloseRemoveAdPopupPanel);
                    ClickRemoveAdPanel = "None";
                }
                else
                {
                    // With no panel recorded, the grant uses a different first flag and no
                    // callback.
                    Facade.Instance.GetItem(new ItemGetData() { type = ItemType.RemoveAD, value = 1 }, false, false, null);
                }
                  
                break;
            case "3h_package":
            case "new_3h_package":
                // Grants nothing directly; it extends the item package expiration by three hours.
                Facade.Instance.UpdateItemPackageExpirationTime(TimeSpan.FromHours(3));
                break;
            case "40heartsx2":
            case "new_40heartsx2":
                Facade.Instance.OnBuyHeartFinish(40*2);
                break;
            case "90heartsx2":
            case "new_90heartsx2":
                Facade.Instance.OnBuyHeartFinish(90 * 2);
                break;
            case "24h_infinite_heartsx2":
            case "new_24h_infinite_heartsx2":
                Facade.Instance.GetItem(new ItemGetData() { type = ItemType.InfHeart, value = 2 }, true, false, null);
                break;
            case "200diamondsx2":
            case "new_200diamondsx2":
                Facade.Instance.OnBuyDiamondFinish(200*2);
                break;
            case "460diamondsx2":
            case "new_460diamondsx2":
                // A fixed 800 diamonds, not a computed multiple like the other x2 cases.
                Facade.Instance.OnBuyDiamondFinish(800);
                break;
            case "1000diamondsx2":
            case "new_1000diamondsx2":
                Facade.Instance.OnBuyDiamondFinish(1000 * 2);
                break;
            case "30revivex2":
            case "new_30revivex2":
                Facade.Instance.OnBuyReviveFinish(30*2);
                break;
            case "50revivex2":
            case "new_50revivex2":
                Facade.Instance.OnBuyReviveFinish(50 * 2);
                break;
            case "70revivex2":
            case "new_70revivex2":
                Facade.Instance.OnBuyReviveFinish(70 * 2);
                break;
            case "1h_infinite_revive":
            case "new_1h_infinite_revive":
                // The callback closes the infinite-revive popup after the grant; the x2 product
                // passes a value of 2.
                Facade.Instance.GetItem(new ItemGetData() { type = ItemType.InfRevive, value = 1 }, true, false, Facade.Instance.CloseInfiniteRevivePopupPanel);
                break;
            case "1h_infinite_revivex2":
            case "new_1h_infinite_revivex2":
                Facade.Instance.GetItem(new ItemGetData() { type = ItemType.InfRevive, value = 2 }, true, false, Facade.Instance.CloseInfiniteRevivePopupPanel);
                break;
            // Has no "new_" alias and grants nothing here; it only shows the VIP panel.
            case "7_day_vip":
                Facade.Instance.ShowVIPGETPanel();
                break;
        }
        #endregion
    }
}
