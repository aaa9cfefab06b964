using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "rate us" panel (pfb_PraisePanel), shown by UIManager when Facade.TryShowPraisePanel asked
/// for it at a game over. The rate button opens the store page and marks the game as rated
/// (Facade.OnClickPraisePanelRate), so it is not asked again; the close button only hides it.
/// </summary>
public class PraisePanel : MonoBehaviour
{
    [SerializeField]
    Button rateButton;
    [SerializeField]
    Button closeButton;

    private void Awake()
    {
        rateButton.onClick.AddListener(() =>
        {
            Facade.Instance.OnClickPraisePanelRate();
            gameObject.SetActive(false);
        });
        closeButton.onClick.AddListener(() => gameObject.SetActive(false));
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public bool IsDisplay()
    {
        return gameObject.activeSelf;
    }
}
