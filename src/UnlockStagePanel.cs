using UnityEngine;

/// <summary>
/// The "songs unlocked" popup (pfb_UnlockStagePanel) shown after crowns unlock stages. Like
/// OldUserComebackPanel it holds a row of stage cards: each given stage fills one card, the cards
/// left over are hidden. A card's play button (UnlockedStageButton) hides the panel and starts the
/// stage.
/// </summary>
public class UnlockStagePanel : MonoBehaviour
{
    [SerializeField]
    UnlockedStageButton[] stage;

    public void Show(UnlockStageParam[] param)
    {
        for (int i = 0; i != stage.Length; ++i)
        {
            if (i >= param.Length)
            {
                stage[i].Hide();
            }
            else
            {
                stage[i].Show(param[i].id, param[i].stageName, param[i].author, param[i].sprite);
            }
        }
        gameObject.SetActive(true);
    }
}
