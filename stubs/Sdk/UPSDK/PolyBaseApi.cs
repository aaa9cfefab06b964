// Stand-in for the UPSDK ad SDK (Polymer): ads are always ready; showing one reports it opened, rewarded (reward ads) and closed through the UPSDK callbacks, one frame apart;
// a reward ad stays on screen for half a second first, and the phone's back key closes it then without the reward.
using System;
using System.Collections;
using UnityEngine;

namespace Polymer
{
    /// <summary>
    /// The callbacks the SDK calls; the game assigns them.
    /// </summary>
    public class UPSDK
    {
        public static Action<bool, string> UPSDKInitFinishedCallback;
        public static Action<string, string> UPInterstitialDidShowCallback;
        public static Action<string, string> UPInterstitialDidClickCallback;
        public static Action<string, string> UPInterstitialDidCloseCallback;
        public static Action<string, string> UPRewardWillOpenCallback;
        public static Action<string, string> UPRewardDidOpenCallback;
        public static Action<string, string> UPRewardDidClickCallback;
        public static Action<string, string> UPRewardDidGivenCallback;
        public static Action<string, string> UPRewardDidCloseCallback;
    }

    public class PolyBaseApi
    {
        /// <summary>
        /// Unknown until the user has answered the consent notice.
        /// </summary>
        static UPConstant.UPAccessPrivacyInfoStatusEnum privacyStatus = UPConstant.UPAccessPrivacyInfoStatusEnum.UPAccessPrivacyInfoStatusUnkown;

        public static UPConstant.UPAccessPrivacyInfoStatusEnum getAccessPrivacyInfoStatus()
        {
            return privacyStatus;
        }

        /// <summary>
        /// This device is not in the European Union.
        /// </summary>
        public static void isEuropeanUnionUser(Action<bool, string> callback)
        {
            Debug.Log("[UPSDK] isEuropeanUnionUser");
            UPSDKCallbacks.Later(() => callback(false, "not an EU user"));
        }

        /// <summary>
        /// The consent notice: the user accepts.
        /// </summary>
        public static void notifyAccessPrivacyInfoStatus(Action<UPConstant.UPAccessPrivacyInfoStatusEnum, string> callback)
        {
            Debug.Log("[UPSDK] notifyAccessPrivacyInfoStatus");
            UPSDKCallbacks.Later(() =>
            {
                privacyStatus = UPConstant.UPAccessPrivacyInfoStatusEnum.UPAccessPrivacyInfoStatusAccepted;
                callback(privacyStatus, "accepted");
            });
        }

        public static string initPolyAdSDK()
        {
            Debug.Log("[UPSDK] initPolyAdSDK");
            UPSDKCallbacks.Later(() =>
            {
                if (UPSDK.UPSDKInitFinishedCallback != null)
                    UPSDK.UPSDKInitFinishedCallback(true, "init finished");
            });
            return "initPolyAdSDK called";
        }

        /// <summary>
        /// The interstitial for cpPlaceId loads one frame later.
        /// </summary>
        public static void setIntersitialLoadCallback(string cpPlaceId, Action<string, string> success, Action<string, string> fail)
        {
            UPSDKCallbacks.Later(() => success(cpPlaceId, "loaded"));
        }

        /// <summary>
        /// The reward video loads one frame later.
        /// </summary>
        public static void setRewardVideoLoadCallback(Action<string, string> success, Action<string, string> fail)
        {
            UPSDKCallbacks.Later(() => success("reward", "loaded"));
        }

        public static bool isRewardReady()
        {
            return true;
        }

        public static bool isInterstitialReady(string cpPlaceId)
        {
            return true;
        }

        public static void showRewardAd(string cpCustomId)
        {
            Debug.Log("[UPSDK] showRewardAd " + cpCustomId);
            UPSDKCallbacks.Play(ShowReward(cpCustomId));
        }

        /// <summary>
        /// True while a reward ad is on screen.
        /// </summary>
        static bool rewardOnScreen;

        /// <summary>
        /// The reward ad is on screen from the call and stays half a second after it opened; closed before then, it gives no reward.
        /// </summary>
        static IEnumerator ShowReward(string cpCustomId)
        {
            rewardOnScreen = true;
            yield return null;
            Call(UPSDK.UPRewardWillOpenCallback, cpCustomId, "will open");
            Call(UPSDK.UPRewardDidOpenCallback, cpCustomId, "did open");
            float end = Time.unscaledTime + 0.5f;
            while (rewardOnScreen && Time.unscaledTime < end)
                yield return null;
            if (rewardOnScreen)
            {
                rewardOnScreen = false;
                Call(UPSDK.UPRewardDidGivenCallback, cpCustomId, "did given");
                yield return null;
            }
            Call(UPSDK.UPRewardDidCloseCallback, cpCustomId, "did close");
        }

        /// <summary>
        /// The phone's back key: closes the reward ad on screen before its reward; false when none is on screen.
        /// </summary>
        public static bool CloseRewardAdByBackKey()
        {
            bool closed = rewardOnScreen;
            rewardOnScreen = false;
            return closed;
        }

        public static void showIntersitialAd(string cpPlaceId)
        {
            Debug.Log("[UPSDK] showIntersitialAd " + cpPlaceId);
            UPSDKCallbacks.Later(
                () => Call(UPSDK.UPInterstitialDidShowCallback, cpPlaceId, "did show"),
                () => Call(UPSDK.UPInterstitialDidCloseCallback, cpPlaceId, "did close"));
        }

        public static void showRewardDebugView()
        {
            Debug.Log("[UPSDK] showRewardDebugView");
        }

        public static void showInterstitialDebugView()
        {
            Debug.Log("[UPSDK] showInterstitialDebugView");
        }

        static void Call(Action<string, string> callback, string id, string message)
        {
            Debug.Log("[UPSDK] " + id + " " + message);
            if (callback != null)
                callback(id, message);
        }
    }

    /// <summary>
    /// The SDK's native side answers on later frames, through this hidden object.
    /// </summary>
    internal class UPSDKCallbacks : MonoBehaviour
    {
        static UPSDKCallbacks callbacks;

        /// <summary>
        /// Runs the steps one frame apart, the first one on the next frame.
        /// </summary>
        internal static void Later(params Action[] steps)
        {
            Play(Run(steps));
        }

        internal static void Play(IEnumerator routine)
        {
            if (callbacks == null)
            {
                GameObject go = new GameObject("UPSDKCallbacks");
                DontDestroyOnLoad(go);
                callbacks = go.AddComponent<UPSDKCallbacks>();
            }
            callbacks.StartCoroutine(routine);
        }

        static IEnumerator Run(Action[] steps)
        {
            foreach (Action step in steps)
            {
                yield return null;
                step();
            }
        }
    }
}
