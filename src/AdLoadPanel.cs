/*
 * Shows a full-screen waiting panel while a reward or interstitial ad is requested, and gives up
 * after a countdown. Init registers Show, ShowInsAd and Close on the event bus. Show and ShowInsAd
 * reset a three-second countdown, and LateUpdate drives it, running only while the panel is
 * active. Once an ad call has been made, waitShow makes LateUpdate poll AdsManager.didShowSuccess;
 * before that, for rewards only, it polls IsRewardReady and retries the call.
 */
using Polymer;
using UnityEngine;

public class AdLoadPanel : MonoBehaviour {
  private bool callSuccess;
  private string _cpCustomId;
  private PushEventButton.AdButton _adButton;
  private string _addStr4Button;

  public GameObject loadAnimGO;

  private bool ins;

  private bool waitShow;
  private bool waitClose;

  /// <summary>
  /// Seconds left before the panel gives up; each show call resets it to 3, and so does a late
  /// reward retry.
  /// </summary>
  public float timeCount = 3;

  /// <summary>
  /// Countdown value at which LateUpdate next polls; it drops by a step after each poll, so there
  /// is one poll per step.
  /// </summary>
  private float checkTime = 5;

  public void Init () {

    gameObject.SetActive (false);
    DontDestroyOnLoad (gameObject);
    EventHandler.RegisterEvent<string, PushEventButton.AdButton, string> ("ShowRewardAD", Show);

    EventHandler.RegisterEvent<string> ("ShowInsAD", ShowInsAd);
    EventHandler.RegisterEvent ("OnShowADFinish", Close);
  }

  public void ShowInsAd (string id) {
    waitClose = false;
    gameObject.SetActive (true);
    loadAnimGO.SetActive (false);
    AdsManager.Instance.ShowIntersitialAd (id);
    callSuccess = true;
    timeCount = 3;
    waitShow = true;
    ins = true;
    checkTime = timeCount - 0.2f;
  }

  public void Show (string cpCustomId, PushEventButton.AdButton adButton, string addStr4Button) {
    waitClose = false;
    ins = false;
    waitShow = false;
    Debug.Log ("Show");
    callSuccess = false;

    _cpCustomId = cpCustomId;
    _adButton = adButton;
    _addStr4Button = addStr4Button;

    gameObject.SetActive (true);
    timeCount = 3;
    checkTime = timeCount - 1;
    loadAnimGO.SetActive (false);

    if (AdsManager.Instance.IsRewardReady ()) {
      AdsManager.Instance.ShowRewardAd (_cpCustomId, _adButton, _addStr4Button);
      callSuccess = true;
      waitShow = true;
      checkTime = timeCount - 0.2f;
    }
  }

  public void Close () {
    Debug.Log ("Close");
    gameObject.SetActive (false);
  }

  private void LateUpdate () {
    timeCount -= Time.deltaTime;
    // The spinner appears half a second after opening, when 3 falls past 2.5, and never in
    // interstitial mode.
    if (!loadAnimGO.activeSelf && timeCount < 2.5f && !ins) {
      loadAnimGO.SetActive (true);
    }
    if (waitShow) {

      if (timeCount < 0) {
        Close ();
        AdsManager.Instance.OnOpenAdsFailed ();
        if (Facade.LogEnabled) {
          Debug.Log ("[AdsManager] did show failed & close");
        }
      } else if (timeCount < checkTime) {
        if (AdsManager.Instance.didShowSuccess) {
          Close ();
          if (Facade.LogEnabled) {
            Debug.Log ("[AdsManager] did show & close");
          }
        } else {
          if (Facade.LogEnabled) {
            Debug.Log ("[AdsManager] wait Ads Show");
          }
          checkTime -= 0.2f;
        }
      }
      // Returning here keeps an ad that has already been called from being requested again below.
      return;
    }
    if (timeCount < 0) {
      if (!callSuccess) {
        Facade.Instance.ShowMessagePanel (SimpleLocalization.Instance.GetTextFixArabic ("Request failed, please try later."), true, true, 3f);
      }
      Close ();
    } else if (!callSuccess && timeCount < checkTime) {
      checkTime -= 1;
      if (AdsManager.Instance.IsRewardReady ()) {
        callSuccess = true;
        AdsManager.Instance.ShowRewardAd (_cpCustomId, _adButton, _addStr4Button);
        waitShow = true;
        // A late show restarts the countdown, so the ad gets a fresh 3 s, with its first poll at
        // 2.7, to report success.
        timeCount = 3;
        checkTime = timeCount - 0.3f;
      } else if (Facade.LogEnabled) {
        Debug.LogWarning ("[AdLoadPanel]:fail");
      }
    }
  }
}
