/*
 * Shows either a VIP welcome text or a free-membership offer on a settings label. The choice
 * follows the player's VIP flag at start and then the Subscription and CancelSubscription events.
 * Also declares UPConstant, which holds SDK zone codes and a privacy-info status enum.
 */
using UnityEngine;
using UnityEngine.UI;
public class SettingPanelVIPButton : MonoBehaviour {

    LocalizationTextV2 lt;
    LocalizationOverrideExpandText loet;
    System.Action onSubscription, onCancelSubscription;

    void Start()
    {
        //给文本绑定VIP事件
        lt = GetComponent<LocalizationTextV2>();
        loet = GetComponent<LocalizationOverrideExpandText>();
        // Only a VIP value of exactly 1 selects the welcome key; any other value, including 0,
        // shows the free-membership offer.
        if (Facade.Instance.playerData.VIP == 1)
        {
            // The key is assigned before Refresh is called, so the redraw picks up the new text
            // rather than the previous one.
            loet.key = "welcome_vip";
            lt.Refresh();
        }
        else
        {
            loet.key = "free_vip_membership";
            lt.Refresh();
        }
        // Later subscription changes set the key on the override component, then Refresh redraws
        // the text with it. Both handlers are kept for OnDestroy to unregister.
        EventHandler.RegisterEvent("Subscription", onSubscription = delegate {
            loet.key = "welcome_vip";
            lt.Refresh();
        });
        EventHandler.RegisterEvent("CancelSubscription", onCancelSubscription = delegate {
            loet.key = "free_vip_membership";
            lt.Refresh();
        });
        
    }

    void OnDestroy()
    {
        // The handlers are removed using the same delegate instances stored in Start, so nothing
        // registered still refers to this object's components after it is destroyed.
        EventHandler.UnregisterEvent("Subscription", onSubscription);
        EventHandler.UnregisterEvent("CancelSubscription", onCancelSubscription);
    }

}

namespace Polymer
{
    /// <summary>
    /// The zone codes run 0 to 2, and the enum pins its four statuses to the explicit integers 0 to
    /// 3.
    /// </summary>
    public class UPConstant
    {
        public const int SDKZONE_FOREIGN = 0;
        public const int SDKZONE_CHINA = 1;
        public const int SDKZONE_AUTO = 2;

        public enum UPAccessPrivacyInfoStatusEnum
        {
            UPAccessPrivacyInfoStatusUnkown = 0,
            UPAccessPrivacyInfoStatusAccepted = 1,
            UPAccessPrivacyInfoStatusDefined = 2,
            UPAccessPrivacyInfoStatusFailed = 3,
        };
    };
}
