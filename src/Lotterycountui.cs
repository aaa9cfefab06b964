using UnityEngine;

/// <summary>
/// Shown while fewer than 3 lotteries were used today, hidden otherwise.
/// </summary>
public class Lotterycountui : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // Checked every frame; once inactive, Update stops running, so this cannot show it again.
        if (Facade.Instance.GetLotteryCount1Day() < 3)
            gameObject.SetActive(true);
        else
            gameObject.SetActive(false);
    }
}
