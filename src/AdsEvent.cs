/*
 * Holds the UI entry points for each rewarded ad placement and the handlers that hand out the
 * reward afterwards. Each ShowReward_ method stores what the reward will need, such as fly-from
 * and fly-to transforms or a stage or skin id, in static fields. It then raises ShowRewardAD with
 * a placement name, this component's adButton and addStr2Button, which AdLoadPanel handles. The
 * matching OnDidGiven_ or OnAbandon_ method reads those statics back and gives the reward through
 * Facade. The show call must therefore come before its handler, and every instance shares the
 * stored values.
 */
using System.Collections.Generic;
using UnityEngine;
using PushEvent;

public class AdsEvent : MonoBehaviour {
	/// <summary>
	/// Extra text sent with every ad request from this instance; empty by default.
	/// </summary>
	public string addStr2Button = string.Empty;
	public PushEventButton.AdButton adButton;
	/// <summary>
	/// Stage id recorded when a stage-unlock ad is requested; -1 until then.
	/// </summary>
	public static int unlockStageID = -1;
	/// <summary>
	/// Stage started by OnDidGiven_StageMenuPanel_FreePlay; nothing in this class assigns it, so it
	/// must be set elsewhere before that handler runs.
	/// </summary>
	public static int freePlayID = -1;
	public static string s_freeSkinID = string.Empty;
	public static Transform m_DiamondStartTransf;
	public static Transform m_DiamondTargetTransf;
	public static WelcomeBackPanel welcomeBackPanel;
	public static Transform m_HeartTargetTransf;
	public static Transform m_HeartStartTransf;
	public static Transform m_ReviveTargetTransf;
	public static Transform m_ReviveStartTransf;
	/// <summary>
	/// Chooses which try-play event type the free-play handler reports.
	/// </summary>
	public static bool tryPlayRec;
	public void ShowReward_Sign_Double () {
		EventHandler.ExecuteEvent<string, PushEventButton.AdButton, string> ("ShowRewardAD", "sign_double", adButton, addStr2Button);
	}

	public void OnDidGiven_Sign_Double () {
		EventHandler.ExecuteEvent ("OnGetSignDoubleReward");
	}

	public void ShowReward_GameOverPanel_20Diamonds (Transform transf) {
		m_DiamondStartTransf = transf;
		m_DiamondTargetTransf = Facade.Instance.PlayerItemPanelDiamondImageTransf;
		EventHandler.ExecuteEvent<string, PushEventButton.AdButton, string> ("ShowRewardAD", "r0", adButton, addStr2Button);
	}

	/// <summary>
	/// Uses the transforms stored by ShowReward_GameOverPanel_20Diamonds, so it must follow that
	/// call.
	/// </summary>
	public void OnDidGiven_GameOverPanel_20Diamonds () {
		Facade.Instance.OnDidGive_FreeDiamonds (m_DiamondStartTransf, m_DiamondTargetTransf, 20);
	}

	public void PushDiamondStartTransf (Transform start) {
		m_DiamondStartTransf = start;
	}

	public void PushDiamondTargetTransf (Transform t) {
		m_DiamondTargetTransf = t;
	}

	public void ShowReward_FreeDiamonds () {
		EventHandler.ExecuteEvent<string, PushEventButton.AdButton, string> ("ShowRewardAD", "r_free_diamonds", adButton, addStr2Button);
	}

	/// <summary>
	/// Unlike the parameterless overload, which leaves the stored transforms as they were, this one
	/// sets both the start and the diamond counter target.
	/// </summary>
	public void ShowReward_FreeDiamonds (Transform diamondStartTransf) {
		m_DiamondStartTransf = diamondStartTransf;
		m_DiamondTargetTransf = Facade.Instance.PlayerItemPanelDiamondImageTransf;
		EventHandler.ExecuteEvent<string, PushEventButton.AdButton, string> ("ShowRewardAD", "r_free_diamonds", adButton, addStr2Button);
	}

	public void DiamondsUP (int count) {
		Facade.Instance.DiamondUP (count);
	}

	public void OnDidGive_FreeDiamonds (int count) {
		// Falls back to the diamond counter when no target has been pushed or recorded yet.
		if (m_DiamondTargetTransf == null) {
			m_DiamondTargetTransf = Facade.Instance.PlayerItemPanelDiamondImageTransf;
		}
		Facade.Instance.OnDidGive_FreeDiamonds (m_DiamondStartTransf, m_DiamondTargetTransf, count);
	}

	/// <summary>
	/// Only the start is set; the target stays as last stored, and OnDidGive_FreeDiamonds fills it
	/// in if it is still null.
	/// </summary>
	public void ShowReward_DailyDiamonds (Transform diamondStartTransf) {
		m_DiamondStartTransf = diamondStartTransf;
		EventHandler.ExecuteEvent<string, PushEventButton.AdButton, string> ("ShowRewardAD", "r3", adButton, addStr2Button);
	}

	public void UpdateWelcomeBackPanelCount () {
		welcomeBackPanel.OnGiven ();
	}

	public void PushHeartTargetTransf (Transform t) {
		m_HeartTargetTransf = t;
	}

	public void PushHeartStartTransf (Transform t) {
		m_HeartStartTransf = t;
	}

	public void ShowReward_FreeHearts () {
		EventHandler.ExecuteEvent<string, PushEventButton.AdButton, string> ("ShowRewardAD", "r_free_heart", adButton, addStr2Button);
	}

	public void OnDidGiven_BuyItemPanel_FreeHearts () {
		Facade.Instance.OnDidGive_FreeEnergy (m_HeartStartTransf, m_HeartTargetTransf);
	}

	public void ShowReward_GameOverPanel_FreeRevive () {
		// Facade is told of the revive click before the ad is even requested.
		Facade.Instance.OnClickReviveByRewardAdButton ();
		EventHandler.ExecuteEvent<string, PushEventButton.AdButton, string> ("ShowRewardAD", "r_free_revive", adButton, addStr2Button);
	}

	public void OnDidGiven_GameOverPanel_FreeRevive () {
		Facade.Instance.OnReviveByRewardAdFinish ();
	}

	public void OnAbandon_GameOverPanel_FreeReive () {
		Facade.Instance.ShowReviveByDiamondButtonAtRevivePanel ();
	}

	public void ShowReward_GameOverPanel_PopBtnRevive (Transform transf) {
		m_ReviveStartTransf = transf;
		m_ReviveTargetTransf = Facade.Instance.PlayerItemPanelReviveImageTransf;
		EventHandler.ExecuteEvent<string, PushEventButton.AdButton, string> ("ShowRewardAD", "r_gameover_pop_btn_revive", adButton, addStr2Button);
	}

	public void OnDidGiven_GameOverPanel_PopBtnRevive () {
		// Grants 2 revives here and 4 in the buy-item panel handler, both using the stored revive
		// transforms.
		Facade.Instance.OnDidGive_FreeRevive (m_ReviveStartTransf, m_ReviveTargetTransf, 2);
	}

	public void PushReviveTargetTransf (Transform t) {
		m_ReviveTargetTransf = t;
	}

	public void PushReviveStartTransf (Transform t) {
		m_ReviveStartTransf = t;
	}

	public void ShowReward_BuyItemPanel_FreeRevive () {
		EventHandler.ExecuteEvent<string, PushEventButton.AdButton, string> ("ShowRewardAD", "r1", adButton, addStr2Button);
	}

	public void OnDidGiven_BuyItemPanel_FreeRevive () {
		Facade.Instance.OnDidGive_FreeRevive (m_ReviveStartTransf, m_ReviveTargetTransf, 4);
	}

	public void ShowReward_StageMenuPanel_UnlcokStage (int id) {
		unlockStageID = id;
		EventHandler.ExecuteEvent<string, PushEventButton.AdButton, string> ("ShowRewardAD", "r_unlock_stage", adButton, addStr2Button);
	}

	public void OnDidGiven_StageMenuPanel_UnlcokStage () {
	}

	public void OnDidGiven_StageMenuPanel_FreePlay () {
		// The event id is built from the stage; for example, freePlayID 7 gives 201_TP_7.
		PushEventButton.PushEvent ("201_TP_" + freePlayID, "1", "504", "Play");
		string type;
		if (tryPlayRec) {
			type = PushEventButton.PushEventType.Rec_TryPlay.ToString ();
		} else {
			type = PushEventButton.PushEventType.TryPlay.ToString ();
		}

		Dictionary<string, string> dic = new Dictionary<string, string> ();
		dic.Add ("u", Facade.Instance.GetUserInfo);
		dic.Add ("sid", freePlayID.ToString ());
		PushEventButton.PushEvent (type, dic);

		// The second argument is true only while energy is above zero.
		Facade.Instance.OnMenuSceneClickPlay (freePlayID, Facade.Instance.Energy > 0, "TP");
	}

	/// <summary>
	/// Raised on both grant and abandon of the double-item reward, so the listener can continue
	/// either way.
	/// </summary>
	public static event System.Action onDidGiveOrAbandon_GameOverPanel_DoubleItem_CallBack;
	public void OnDidGiven_GameOverPanel_DoubleItem () {
		// The target is always the diamond counter here, whatever m_DiamondTargetTransf holds.
		Facade.Instance.GivenDoubleItem (m_DiamondStartTransf, Facade.Instance.PlayerItemPanelDiamondImageTransf);
		onDidGiveOrAbandon_GameOverPanel_DoubleItem_CallBack ();
	}

	public void OnAbandon_GameOverPanel_DoubleItem () {
		onDidGiveOrAbandon_GameOverPanel_DoubleItem_CallBack ();
	}

	/// <summary>
	/// Static, so it can be called without an instance; it uses the caller's button data rather
	/// than this component's fields.
	/// </summary>
	public static void ShowReward_SkinPanel_FreeSkin (string freeSkinID, PushEventButton.AdButton adButton, string addStr4Button) {
		s_freeSkinID = freeSkinID;
		EventHandler.ExecuteEvent<string, PushEventButton.AdButton, string> ("ShowRewardAD", "r2", adButton, addStr4Button);
	}

	public void OnDidGiven_SkinPanel_FreeSkin () {
		Facade.Instance.BuySkinByAd ();
	}

	public void ShowReward_LotteryPanel_FreeLottery () {
		EventHandler.ExecuteEvent<string, PushEventButton.AdButton, string> ("ShowRewardAD", "lottery", adButton, addStr2Button);
	}

	public void onDidGiven_LotteryPanel_FreeLottery () {
		Facade.Instance.Lottery ();
	}

	public void ShowReward_Lottery_TripleReward () {
		EventHandler.ExecuteEvent<string, PushEventButton.AdButton, string> ("ShowRewardAD", "lottery_triplereward", adButton, addStr2Button);
	}

	public void onDidGiven_LotteryTripleRewards () {
		Facade.Instance.LottertyTripleReward ();
	}
}
