/*
 * Test buttons that request an interstitial or reward ad using the id typed into the input field.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdsButtonTest : MonoBehaviour {
	public AdsManager manager;
	public InputField inputField;
	public void ShowIns () {
		manager.ShowIntersitialAd (inputField.text);
	}
	
	public void ShowReward () {
		manager.ShowRewardAd (inputField.text, PushEventButton.AdButton.NONE, string.Empty);
	}
}
