/*
 * Panel for returning players that lists unlocked stages. When it closes, it grants energy and
 * diamonds while UI input is blocked.
 */
using UnityEngine;
using UnityEngine.Networking;


public class OldUserComebackPanel: MonoBehaviour
{
    [SerializeField]
    ComebackPanelUnlockedStageButton[] stage;
    public Transform diamondTransf;

    public void Show(UnlockStageParam[] param)
    {
        for (int i = 0; i!= stage.Length; ++i)
        {
            // Buttons beyond the supplied entries are hidden. With 3 buttons and 2 params the
            // third is hidden, and params past the button count are ignored.
            if (i >=param.Length)
            {
                stage[i].Hide();
            }
            else
            {
                stage[i].Show(param[i].id,param[i].stageName,param[i].author,param[i].sprite);
            }
        }

        gameObject.SetActive(true);
        PushEventButton.PushEvent(PushEventButton.PushEventType.Show_OldUserPanel.ToString());

    }

    public void ClosePanelAndPlayFlyDiamond()
    {
        gameObject.SetActive(false);
        Facade.Instance.ShowBlockUIRaycastPanel();
        Facade.Instance.EnergyUP(15);
        Facade.Instance.OnDidGive_FreeDiamonds(diamondTransf, Facade.Instance.PlayerItemPanelDiamondImageTransf, 750);

        // Queued after the grant, so the blocker shown above is lifted only when the action queue
        // reaches this step.
        Facade.Instance.actionQueue.PushAction((f) =>
        {
            Facade.Instance.DisableBlockUIRaycastPanel();
            return true;
        });
    }

}
