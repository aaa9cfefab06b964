/*
 * Opens the ad SDK debug view, for reward or interstitial as the reward flag says, after ten quick
 * taps.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Polymer;

public class AdsDebug : MonoBehaviour, IPointerDownHandler
{
    public bool reward = true;
    public int count;
    private float finalTime;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (Time.time - finalTime < 0.3)
        {
            count++;
        }
        else
        {
            count = 1;
        }
        finalTime = Time.time;
        // Each tap must come within 0.3 s of the last, or the run restarts at one; reaching ten
        // resets it to zero.
        if (count == 10)
        {
            if (reward)
            {
                PolyBaseApi.showRewardDebugView();
            }
            else
            {
                PolyBaseApi.showInterstitialDebugView();
            }
            count = 0;
            Debug.Log("打开广告调试");
        }
    }

    void OnEnable()
    {
        count = 0;
    }
}
