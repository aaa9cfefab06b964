/*
 * Runs a daily sign-in panel whose claim count and last sign-in date are stored elsewhere and
 * reached only through the four delegates passed to Init, so Init must run before Show, RefreshUI
 * or a claim. The slot for the next claim is count % 7, so the seven reward entries repeat in a
 * cycle. Show either opens the panel and reports a view event, or, once seven claims are reached,
 * keeps it hidden and may open the lottery panel instead. A claim grants the slot's reward, then
 * advances the count and date, redraws the panel, and either raises showDoubleReward or swaps the
 * claim button for close. The "OnGetSignDoubleReward" event then grants the slot just claimed a
 * second time and hides the panel.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
public class SignInManager:MonoBehaviour
{
    [SerializeField]
    UnityEvent showDoubleReward;
    [SerializeField]
    UnityEvent resetButton;
    [SerializeField]
    SignInReward[] rewardList;
    /// <summary>
    /// These delegates are assigned only by Init; the count and the time they read and write live
    /// with the caller, not in this component.
    /// </summary>
    Func<int> getSignCount;
    Action<int> setSignCount;
    Func<System.DateTime> getFinalSignInTime;
    Action<System.DateTime> setFinalSignTime;
    [SerializeField]
    Button claimBtn;
    [SerializeField]
    Button closeBtn;
    public void Init(Func<int> _getSignCount,Action<int> _setSignCount,Func<System.DateTime> _getFinalSignTime,Action<System.DateTime> _setFinalSignTime)
    {
        getSignCount = _getSignCount;
        setSignCount = _setSignCount;
        getFinalSignInTime = _getFinalSignTime;
        setFinalSignTime = _setFinalSignTime;
    }
    private void Start()
    {
        // By the time this event fires the count has already gone up, so count % 7 - 1 is the slot
        // just claimed; for example, count 3 gives slot 2. At a multiple of 7 the index is -1, so
        // no reward is granted, but the panel still hides.
        EventHandler.RegisterEvent("OnGetSignDoubleReward", () =>
        {
            if (getSignCount() % 7 - 1 >= 0) {
                rewardList [getSignCount() % 7 - 1].GetReward ();
            }
            gameObject.SetActive (false);
        });
    }
    public bool IsDisplay(){ 
        return gameObject.activeSelf; 
    }
    public void Show()
    {
        Debug.Log ("SignInPanel Show");
        resetButton.Invoke ();
        RefreshUI ();
        // At seven or more claims the panel is never shown; on the first Show of a later day
        // (judged by Facade's finalSignInTime) it raises SignInCount and opens the lottery panel.
        if (getSignCount () >= 7) {
            if (Facade.Instance.finalSignInTime.Date < System.DateTime.Now.Date) {
                Facade.Instance.playerData.SignInCount += 1;
                Facade.Instance.LotteryTimeReset ();
                Facade.Instance.ShowLotteryPanel (false);
            }
        }
        else{
            gameObject.SetActive (true);
            // "d" is the 1-based day about to be claimed; for example, count 2 sends "3".
            PushEventButton.PushEvent (PushEventButton.PushEventType.ShowDailyReward.ToString (), new System.Collections.Generic.Dictionary<string, string> () {
                { "d",(getSignCount()%7+1).ToString()}
            } );
        }
    }
    void RefreshUI()
    {
        if (Facade.LogEnabled) {
            Debug.Log ("getSignCount：" + getSignCount ());
        }
        DateTime dateTime = System.DateTime.Now;
        resetButton.Invoke ();
        // There are three cases: a finished week shows close only; a day not yet signed shows
        // claim and highlights slot count % 7; a day already signed shows close and highlights
        // slot count - 1. If the stored date is later than today, no branch runs.
        if (getSignCount () >= 7) {
            for (int i = 0; i != 7; i++) {
                rewardList [i].ChangeState (false, false);
            }
            closeBtn.gameObject.SetActive(true);
            claimBtn.gameObject.SetActive(false);
        }
        else if(getFinalSignInTime().Date<dateTime.Date){
            // For example, count 3 with a last sign-in yesterday gives slot 3 (true,true), slots
            // 0–2 (false,false) and slots 4 onward (false,true).
            int index = getSignCount () % 7;
            rewardList [index].ChangeState (true, true);
            for (int i = 0; i != index; i++) {
                rewardList [i].ChangeState (false, false);
            }
            for (int i = index + 1; i != rewardList.Length; i++) {
                rewardList [i].ChangeState (false, true);
            }
            closeBtn.gameObject.SetActive(false);
            claimBtn.gameObject.SetActive(true);
        }
        else if(getFinalSignInTime().Date==dateTime.Date){
            // Same-day case: count 3 highlights slot 2 with (true,false), the slot already claimed
            // today.
            int index = (getSignCount()-1)%7;
            rewardList [index].ChangeState (true, false);
            for (int i = 0; i != index; i++) {
                rewardList [i].ChangeState (false, false);
            }
            for (int i = index + 1; i != rewardList.Length; i++) {
                rewardList [i].ChangeState (false, true);
            }
            closeBtn.gameObject.SetActive(true);
            claimBtn.gameObject.SetActive(false);
        }
    }
    public void TryClaim(){ 
        OnSignSuccess ();
    }
    public void OnSignSuccess()
    {
        // The flag is read before the count rises, so it belongs to the slot being claimed; for
        // example, count 4 claims slot 4 and the count then becomes 5.
        bool needShow = rewardList [getSignCount () % 7].doubleReward;
        rewardList [getSignCount () % 7].GetReward ();
        setSignCount (getSignCount () + 1);
        setFinalSignTime (System.DateTime.Now);
        // The date was just set to now, so RefreshUI takes its same-day branch and highlights the
        // slot just claimed.
        RefreshUI ();
        if (needShow) {
            showDoubleReward.Invoke ();
        }
        else{
            claimBtn.gameObject.SetActive(false);
            closeBtn.gameObject.SetActive(true);
        }
        // This is sent after the increment, so claiming at count 4 (now 5) sends "6".
        PushEventButton.PushEvent (PushEventButton.PushEventType.ClickDailyReward.ToString (), new System.Collections.Generic.Dictionary<string, string> () {
            { "d",(getSignCount()%7+1).ToString()}
        } );
    }
}
