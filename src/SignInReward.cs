using UnityEngine;

/// <summary>
/// One day of the 7-day sign-in panel (SignInManager.rewardList). reward is what the day gives;
/// doubleReward days offer to give it once more for a rewarded ad. ChangeState shows the day as
/// today's (highlighted) and as claimed or still to be claimed.
/// </summary>
public class SignInReward : MonoBehaviour
{
    public ItemGetData reward;
    public bool doubleReward;

    [SerializeField]
    GameObject todayMark;
    [SerializeField]
    GameObject claimedMark;

    public void ChangeState(bool isToday, bool notYetClaimed)
    {
        todayMark.SetActive(isToday);
        claimedMark.SetActive(!notYetClaimed);
    }

    public void GetReward()
    {
        Facade.Instance.GetItem(reward, true, false);
    }
}
