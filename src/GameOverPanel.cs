/*
 * Runs the end-of-round screen. Show fills in the texts and picks which bottom button to offer. It
 * then chains animations onto the shared action queue: the panel slide-in, the progress fill, the
 * crowns or cups, the reward-diamond hints, and the side pop buttons. LoadPopButtonConfig must run
 * before Show, because GetPopButton matches a condition set against the rules it stores. Start
 * wires the click handlers once; they read nowStage, m_NextStageID and bShowDoublePanel, which
 * Show sets on every call. The static ad callback subscribed in Start is removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public sealed class GameOverPanel : MonoBehaviour
{
   /// <summary>
   /// One pop-button rule. It matches when every entry of condition is present in the runtime set,
   /// and its buttonList gives the buttons to slide in, in order.
   /// </summary>
   [Serializable]
   public class PopButtonParam
   {
      /// <summary>
      /// A rule with an empty set would match any runtime set, but a parsed rule never has one,
      /// because splitting an empty string yields one empty entry.
      /// </summary>
      public HashSet<string> condition = new HashSet<string>();
      public List<Button> buttonList = new List<Button>();
   }

   [SerializeField]
   private Text Musicname;
   [SerializeField]
   private Button quitButton;
   [SerializeField]
   private Text textScore;
   [SerializeField]
   private Text textProgress;
   [SerializeField]
   private Text textProgressCenter;
   [SerializeField]
   private Text textProgressLeft;
   [SerializeField]
   private Slider progressSlider;
   [SerializeField]
   private Text textGotDiamond;
   [SerializeField]
   private Text bestScoreText;
   [SerializeField]
   private GameObject newBestGameObject;
   [SerializeField]
   private GameObject restartButtonGO;
   [SerializeField]
   private GameObject nextStageButtonGO;
   [SerializeField]
   private GameObject doubleRewardButtonGO;
   [SerializeField]
   private GameObject tripleRewardTextGO;
   [SerializeField]
   private GameObject doubleRewardTextGO;

   [SerializeField]
   private Image[] crownImage;
   [SerializeField]
   private Image[] cupImage;
   [SerializeField]
   private GameObject  crownRootGO;
   [SerializeField]
   private GameObject  cupRootGO;
   [SerializeField]
   private GameObject  crownLineGO;
   [SerializeField]
   private CanvasGroup[] finalRewardDiamondHint;
   [SerializeField]
   private AnimationCurve  crownAnimCurve;
   [SerializeField]
   private AnimationCurve  diamondAnimCurve;
   [SerializeField]
   private float       crownAnimTime;
   [SerializeField]
   private float       rewardDimaondHintMoveTime;
   [SerializeField]
   private float  flyDiamondDisperseTime;
   [SerializeField]
   private float  flyDiamondMoveSpeed;

   [SerializeField]
   float progressMinValue = 0.1f;
   [SerializeField]
   private Canvas gameOverCanvas;
   [SerializeField]
   private CanvasGroup canvasGroup;
   [SerializeField]
   private NativeShareScript shareScript;
   [SerializeField]
   private NativeShareScript popShareScript;

   [SerializeField]
   private Button removePopupAdButton;
   [SerializeField]
   private Button freeDiamondButton;
   [SerializeField]
   private Button infinite3hPackageButton;
   [SerializeField]
   private Button subscriptionButton;
   [SerializeField]
   private Button sharePopButton;
   [SerializeField]
   private Button revivePopButton;
   [SerializeField]
   private Button lotteryPopButton;
   [SerializeField]
   private Button reviveAdButton;
   
   [SerializeField]
   private Gradient  crownShowGradient;
   [SerializeField]
   private AnimationCurve  diamondRewardShowGradient;
   [SerializeField]
   private AnimationCurve  diamondRewardHideGradient;

   [SerializeField]
   private PopButtonADStage popBtnADStage;
   [SerializeField]
   private GameObject doubleRewardHintPanel;
   [SerializeField]
   private Button collectBtn;
   [SerializeField]
   private Image collectImage;
   [SerializeField]
   private Sprite normalCollectSprite;
   [SerializeField]
   private Sprite collectSprite;

   /// <summary>
   /// Set by Show and toggled by the collect button's handler, so Show must have run before that
   /// button can be pressed.
   /// </summary>
   Stage nowStage;

   /// <summary>
   /// Rules are kept in config order, and GetPopButton returns the first match, so earlier blocks
   /// take priority.
   /// </summary>
   List<PopButtonParam> popButtonParamConfig = new List<PopButtonParam>();
   /// <summary>
   /// Parses text like "best&amp;finish=share&amp;diamond|none=removead": blocks split on '|', each
   /// block is "conditions=buttons", and each side is split on '&amp;'. That example gives the rule
   /// {best, finish} with [sharePopButton, freeDiamondButton], followed by the rule {none} with
   /// [removePopupAdButton]. Each block must contain '=', and anything after a second '=' is
   /// ignored.
   /// </summary>
   public void LoadPopButtonConfig(string config)
   {
      // Replaces the list instead of appending, so a reload discards every earlier rule.
      popButtonParamConfig = new List<PopButtonParam>();
      Debug.LogWarning("[GAME_OVER_POP_BUTTON]\n" + config);
      // RemoveEmptyEntries keeps a trailing or doubled '|' from producing a block with no '='.
      string[] blockArray = config.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
      for (int i = 0; i != blockArray.Length; i++)
      {
         string[] itemKeyValueArray = blockArray[i].Split('=');
         PopButtonParam popButtonParam = new PopButtonParam();
         string[] condition = itemKeyValueArray[0].Split('&');
         foreach (var item in condition)
         {
            popButtonParam.condition.Add(item);
         }
         string[] buttonName = itemKeyValueArray[1].Split('&');
         foreach (var item in buttonName)
         {
            // Unknown names come back null and are dropped, so a rule can end up with fewer
            // buttons than it names, or none.
            Button b = GetPopButtonByName(item);
            if (b != null)
            {
               popButtonParam.buttonList.Add(b);
            }
         }
         popButtonParamConfig.Add(popButtonParam);
      }
   }

   /// <summary>
   /// Returns the buttonList of the first rule whose whole condition set is contained in the given
   /// set, or null when none matches. The returned list is the stored one itself, which is why Show
   /// copies it before substituting buttons. The given set can be changed in place by the lottery
   /// swap below.
   /// </summary>
   public List<Button> GetPopButton(HashSet<string> condition)
   {
      // When pop ads are not removed and today's lottery count is 3 or more, "lottery" is swapped
      // for "removead". For example, {none, lottery} becomes {none, removead}. If "removead" is
      // already present, the set is left as it is.
      if (!(Facade.Instance.playerData.RemovePopAds == 1) && condition.Contains("lottery") && Facade.Instance.playerData.LotteryCounr1Day >= 3)
      {
         if (condition.Contains("removead") == false)
         {
            condition.Remove("lottery");
            condition.Add("removead");
         }
      }

      // Config order decides the result when several rules would match the same set.
      for (int i = 0; i != popButtonParamConfig.Count; i++)
      {
         bool allConditionMatch = true;
         foreach (var item in popButtonParamConfig[i].condition)
         {
            if (condition.Contains(item) == false)
            {
               allConditionMatch = false;
               break;
            }
         }
         if (allConditionMatch)
         {
            return popButtonParamConfig[i].buttonList;
         }
      }
      return null;
   }

   /// <summary>
   /// Maps the names used in the config text to serialized buttons. infinite3hPackageButton and
   /// subscriptionButton have no name here; they appear only when Show substitutes them for the
   /// remove-ad button.
   /// </summary>
   public Button GetPopButtonByName(string buttonName)
   {
      switch (buttonName)
      {
         case "diamond":
            return freeDiamondButton;
         case "removead":
            return removePopupAdButton;
         case "share":
            return sharePopButton;
         case "lottery":
            return lotteryPopButton;
         case "revive":
            return reviveAdButton;
         case "infinite_revive":
            return revivePopButton;
         default:
            // Unknown names return null either way; the name is logged only when logging is
            // enabled.
            if (Facade.LogEnabled)
            {
               Debug.LogError(buttonName);
            }
            return null;
      }
   }

   /// <summary>
   /// -1 means there is no next stage. The next-stage click handler passes this value, and the ad
   /// callback refreshes it.
   /// </summary>
   private int m_NextStageID = -1;
   /// <summary>
   /// True while the multiplier offer is on screen. The first quit or Escape then shows the hint
   /// panel instead of leaving.
   /// </summary>
   private bool bShowDoublePanel = false;
   /// <summary>
   /// Kept in a field so that OnDestroy removes the same delegate Start added.
   /// </summary>
   private System.Action onDoubleItemGiveOrAbandon;
   /// <summary>
   /// Resets the panel for a new result, then builds the animation chain from the node that the
   /// slide-in returns. The progress fill, the crown or cup pops and the diamond-hint sequence hang
   /// off that node, so they start only after the panel arrives. The pop buttons go on a separate
   /// node pushed straight to the queue.
   /// </summary>
   public void Show(int roundCount, string MusicName, int cupNum
      , int crownNum, int diamond, List<int> rewardDiamond, int score, int topScore
      , float progress, int stageDiamondCount, bool showDoubleRewardButton, bool playFlower, int rewardDiamonds, int finalRewardCount)
   {
      nowStage = Facade.Instance.GetStageByID(Facade.Instance.NowStageID);
      // The collect icon reflects the stage's current collect flag each time the panel opens.
      collectImage.sprite = nowStage.collect ? collectSprite : normalCollectSprite;
      doubleRewardTextGO.SetActive(false);
      tripleRewardTextGO.SetActive(true);
      doubleRewardHintPanel.SetActive(false);
      // The other steps attach to targetNode, so its 0.6 s slide-in runs before them.
      ActionQueue.Node targetNode = PlayShowPanelAnim();

      Musicname.text = MusicName;

      // Strictly greater, so equalling the top score does not count as a new best.
      bool newBest = score > topScore;
      string scoreText = newBest ? string.Format(SimpleLocalization.Instance.GetText("New High Score:{0}!! Can you Beat me like a Master of Rhythm?"), score) : SimpleLocalization.Instance.GetText("Amazing Game!! Let's play together!!");
      shareScript.shareText = scoreText;
      popShareScript.shareText = scoreText;
      newBestGameObject.SetActive(false);
      bestScoreText.gameObject.SetActive(true);
      bestScoreText.text = SimpleLocalization.Instance.GetTextFixArabic("Best") + " " + topScore.ToString();

      float targetProgress = progress;
      // The fill lasts two seconds per full bar; for example, 0.75 progress fills in 1.5 s. Zero
      // progress gives zero time, and the step then ends on its first tick with the slider at 0.
      float progressTime = targetProgress * 2f;
      progressSlider.value = 0f;
      textScore.text = "0";
      textProgressLeft.text = "0%";
      float timeCount4ProgressSlider =0f;
      textProgressCenter.gameObject.SetActive(false);
      textProgress.gameObject.SetActive(false);
      textProgressLeft.gameObject.SetActive(true);
      if (newBest)
      {
         bestScoreText.gameObject.SetActive(false);
         // In normal mode the progress fill step shows the badge once the fill ends.
         newBestGameObject.SetActive(StageManager.gameMode != GameMode.Normal);
      }
      else
      {
         bestScoreText.gameObject.SetActive(true);
         newBestGameObject.SetActive(false);
      }
      if (StageManager.gameMode == GameMode.Normal)
      {
         if (!progressSlider.gameObject.activeSelf)
         {
            progressSlider.gameObject.SetActive(true);
         }
         // Runs each frame with the elapsed time and returns true once the fill time has passed,
         // which ends the step.
         targetNode.Attacth2SelfNextNode(new ActionQueue.Node().PushAction(dt=>
         {
            timeCount4ProgressSlider += dt;
            // The rate is clamped to 1, so the last frame lands exactly on targetProgress whatever
            // the frame length.
            float progressRate = timeCount4ProgressSlider / progressTime;
            if (progressRate > 1f)
            {
               progressRate = 1f;
            }
            float currentSliderProgress = Mathf.Lerp(0f, targetProgress, progressRate);
            progressSlider.value = currentSliderProgress;
            // Picks the label by fill level. Above 0.56 it uses the centre label, and only when
            // the target is also above 0.56. Below 0.15 it uses the left label. Otherwise it uses
            // the label that follows the bar. For example, with target 0.4 at half time the fill
            // is 0.2, so the following label shows "20%" and the left one is hidden.
            if (currentSliderProgress > 0.56 && targetProgress > 0.56)
            {
               if (!textProgressCenter.gameObject.activeSelf)
               {
                  textProgressCenter.gameObject.SetActive(true);
                  textProgress.gameObject.SetActive(false);
               }
               textProgressCenter.text = ((int)(currentSliderProgress * 100)).ToString() + "%";
            }
            else if (currentSliderProgress < 0.15)
            {
               textProgressLeft.text = ((int)(currentSliderProgress * 100)).ToString() + "%";
            }
            else
            {
               if (textProgressLeft.gameObject.activeSelf)
               {
                  textProgress.gameObject.SetActive(true);
                  textProgressLeft.gameObject.SetActive(false);
               }
            textProgress.text = ((int)(currentSliderProgress * 100)).ToString() + "%";
            }
            // The score counts up with elapsed time, not with slider value, so it reaches the full
            // score exactly when the fill ends.
            textScore.text = ((int)(score * progressRate)).ToString();
            // This branch runs only on the final tick, because the step returns true on that same
            // tick, so the badge and its sound happen once.
            if (newBest && timeCount4ProgressSlider > progressTime)
            {
               newBestGameObject.SetActive(true);
               Facade.Instance.PlaySound("HigherScore2");
            }

            return timeCount4ProgressSlider > progressTime;
         }));
      }
      else
      {
         // Outside normal mode the score is shown at once and the progress bar is hidden.
         textScore.text = score.ToString();
         if (progressSlider.gameObject.activeSelf)
         {
            progressSlider.gameObject.SetActive(false);
         }
      }

      textGotDiamond.text = diamond + "/" + stageDiamondCount;
      // A cup count above zero replaces the crown row entirely; the crowns are then neither shown
      // nor animated.
      if (cupNum > 0)
      {
         crownRootGO.SetActive(false);
         cupRootGO.SetActive(true);
         PlayCupAnimAndShowGotCup(cupNum, targetNode);
         crownLineGO.SetActive(false);
      }
      else
      {
         cupRootGO.SetActive(false);
         crownRootGO.SetActive(true);
         if (StageManager.gameMode == GameMode.Normal)
         {
            crownLineGO.SetActive(true);
         }
         else
         {
            crownLineGO.SetActive(false);
         }
      PlayCrownAnimAndShowGotCrown(crownNum, targetNode);
      }
      // Cleared before the buttons are chosen, so a stale offer from an earlier Show cannot
      // intercept quit.
      bShowDoublePanel = false;
      GetRewardDiamondAfterShowRewardDimaondHint(rewardDiamond, targetNode, finalRewardCount);
      m_NextStageID = Facade.Instance.GetNextStageID();

      bool rewardAdReady = AdsManager.Instance.IsRewardReady();

      // The "should show" event is logged whenever the offer applies, and the "button shown" event
      // only when an ad is also ready.
      if (showDoubleRewardButton)
      {
         PushEventButton.PushEvent(PushEventButton.PushEventType.ad_shouldshow.ToString(), new Dictionary<string, string> { {"p", "double"}});
      }
      if (rewardAdReady && showDoubleRewardButton)
      {
         PushEventButton.PushEvent(PushEventButton.PushEventType.ad_buttonshow.ToString(), new Dictionary<string, string> { {"p", "double"}});
      }

      // The three outcomes are mutually exclusive, and the multiplier offer wins over the
      // next-stage button. The queued item is worth the reward diamonds plus the collected
      // diamonds; for example, 20 and 5 queue 25.
      if (showDoubleRewardButton && rewardAdReady)
      {
         Facade.Instance.PushItemGetData4DoubleReward(new ItemGetData()
         {
            value = (rewardDiamonds + diamond),
            type = ItemType.Diamond
         });
         doubleRewardButtonGO.SetActive(true);
         PushEventButton.PushEvent(PushEventButton.PushEventType.TripleRewardsShow.ToString());
         restartButtonGO.SetActive(false);
         nextStageButtonGO.SetActive(false);
         bShowDoublePanel = true;
      }
      else if (progress == 1f && m_NextStageID != -1)
      {
         doubleRewardButtonGO.SetActive(false);
         restartButtonGO.SetActive(false);
         nextStageButtonGO.SetActive(true);
      }
      else
      {
         nextStageButtonGO.SetActive(false);
         doubleRewardButtonGO.SetActive(false);
         restartButtonGO.SetActive(true);
      }

      // Each pop button starts off screen at x = -1080, slides to -130 in 0.4 s, then settles at
      // -175.35 in 0.2 s. Rows start at y = -169 and step down by 198, so the second button sits
      // at -367.
      float leftPopButtonPosX = -175.35f;
      float rightPopButtonPosX = -1080f;
      float middlePopButtonPosX = -130f;
      float showPanelTime = 0.4f;
      float currentPopButtonPosY = -169f;

      // Pushed straight to the queue rather than attached to targetNode.
      ActionQueue.Node node = new ActionQueue.Node();
      Facade.Instance.actionQueue.PushNode(node);

      // Every candidate is hidden first, so only the ones chosen below end up visible.
      popBtnADStage.gameObject.SetActive(false);
      freeDiamondButton.gameObject.SetActive(false);
      removePopupAdButton.gameObject.SetActive(false);
      sharePopButton.gameObject.SetActive(false);
      lotteryPopButton.gameObject.SetActive(false);
      revivePopButton.gameObject.SetActive(false);
      reviveAdButton.gameObject.SetActive(false);
      infinite3hPackageButton.gameObject.SetActive(false);
      subscriptionButton.gameObject.SetActive(false);
      Stage adStage = null;
      // Range(0, 2) yields 0 or 1, so after at least one finished round there is an even chance of
      // offering a stage card. If no stage comes back, the rule-based buttons are used instead.
      if (roundCount > 0 && UnityEngine.Random.Range(0, 2) == 0)
      {
         adStage = Facade.Instance.GetLockADOrDiamondStage();
      }
      if (adStage != null)
      {
         node.Attacth2SelfNextNodeReturnNext(new ActionQueue.Node()
         .PushAction(_ =>
         {
            popBtnADStage.Init(adStage.id, adStage.stageName, adStage.author, adStage.stageimage, adStage.unlockType);
            popBtnADStage.gameObject.SetActive(true);
            return true;
         }));
      }
      else
      {
         // "none" is always in the set, so a rule whose only condition is "none" matches whenever
         // no earlier rule does.
         var set = new HashSet<string>();
         set.Add("none");
         if (newBest)
         {
            set.Add("best");
         }
         if (roundCount > 0)
         {
            set.Add("finish");
         }
         if (Facade.Instance.playerData.Spend == "true")
         {
            set.Add("spend");
         }
         if (Facade.Instance.RemovePopAds)
         {
            set.Add("removead");
         }
         // A copy, so the substitutions below leave the configured list untouched; a null match
         // becomes an empty list.
         List<Button> popButtonList = new List<Button>(GetPopButton(set) ?? new List<Button>());

         // Rotates what fills the remove-ad slot using a per-day counter. The counter resets to 0
         // when the stored date has an earlier day-of-year or year than now; otherwise it
         // increments. Only the first occurrence of the remove-ad button is replaced, because
         // IndexOf is used.
         if (popButtonList.Contains(removePopupAdButton))
         {
            DateTime now = DateTime.Now;
            PlayerData pd = Facade.Instance.playerData;
            if (Facade.Instance.GameOverPopButtonWhileDate.DayOfYear < now.DayOfYear || Facade.Instance.GameOverPopButtonWhileDate.Year < now.Year)
            {
               Facade.Instance.GameOverPopButtonWhileDate = now;
               pd.GameOverPopButtonWhileCount = 0;
            }
            else
            {
               pd.GameOverPopButtonWhileCount++;
            }
            if (pd.VIP == 1)
            {
               // The VIP cycle has 9 steps. Steps 0–2 keep the remove-ad button, 3–5 show the
               // 3-hour package, and 6–8 show the lottery while today's lottery count is below 3,
               // keeping remove-ad otherwise. For example, a count of 7 gives 7 % 9 = 7, so the
               // lottery is shown.
               int showRatio = pd.GameOverPopButtonWhileCount % 9;
               if (showRatio >= 6)
               {
                  int replaceButtonIndex = popButtonList.IndexOf(removePopupAdButton);
                  if (pd.LotteryCounr1Day < 3)
                  {
                     popButtonList[replaceButtonIndex] = lotteryPopButton;
                  }
               }
               else if (showRatio >= 3)
               {
                  int replaceButtonIndex = popButtonList.IndexOf(removePopupAdButton);
                  popButtonList[replaceButtonIndex] = infinite3hPackageButton;
               }

            }
            else
            {
               // The non-VIP cycle has 12 steps. Steps 0–2 show subscription, 3–5 keep remove-ad,
               // 6–8 show the 3-hour package, and 9–11 show the lottery if today's count is below
               // 3. For example, a count of 14 gives 14 % 12 = 2, so subscription is shown.
               int showRatio = pd.GameOverPopButtonWhileCount % 12;
               if (showRatio >= 9)
               {
                  int replaceButtonIndex = popButtonList.IndexOf(removePopupAdButton);
                  if (pd.LotteryCounr1Day < 3)
                  {
                     popButtonList[replaceButtonIndex] = lotteryPopButton;
                  }
               }
               else if (showRatio >= 6)
               {
                  int replaceButtonIndex = popButtonList.IndexOf(removePopupAdButton);
                  popButtonList[replaceButtonIndex] = infinite3hPackageButton;
               }
               else if (showRatio < 3)
               {
                  int replaceButtonIndex = popButtonList.IndexOf(removePopupAdButton);
                  popButtonList[replaceButtonIndex] = subscriptionButton;
               }
            }
         }

         for (int i = 0; i != popButtonList.Count; i++)
         {
            // Each button is reset to interactable and parked at its off-screen start before the
            // two slide steps are queued.
            Button currentPopButton = popButtonList[i];
            currentPopButton.GetComponent<GameOverPanelPopupBtn>().PushShow();
            currentPopButton.interactable = true;
            currentPopButton.transform.localPosition = new Vector3(rightPopButtonPosX, currentPopButtonPosY);
            var goR = new MoveAction();
            // The last argument is 0.3 × i, so it differs per button: 0, 0.3, 0.6, and so on.
            goR.Init(currentPopButton.transform, showPanelTime, new Vector3(rightPopButtonPosX, currentPopButtonPosY), new Vector3(middlePopButtonPosX, currentPopButtonPosY), false, null, false, 0.3f * i);
            var node1 = new ActionQueue.Node()
               .PushAction(goR.Update);
            node1.Attacth2SelfNextNode(new ActionQueue.Node()
            .PushAction(new MoveAction(currentPopButton.transform, 0.2f, new Vector3(middlePopButtonPosX, currentPopButtonPosY), new Vector3(leftPopButtonPosX, currentPopButtonPosY), false, null, false, 0f).Update));
            node.Attacth2SelfNextNodeReturnNext(node1);
            // The row position is advanced after queueing, so every button gets its own row.
            currentPopButtonPosY -= 198f;
            currentPopButton.gameObject.SetActive(true);
         }
      }
   }

   /// <summary>
   /// Snaps the panel to 3500 units below centre, activates it, and queues a step that fades alpha
   /// from 0 to 1 over 0.6 s. During that step it moves the panel from (0, -500) to the centre, so
   /// the first tick jumps it up to roughly -500. It returns the node so later animations can chain
   /// after it.
   /// </summary>
   ActionQueue.Node PlayShowPanelAnim()
   {
      float timeCount4ShowAnim = 0f;
      Vector3 gameOverPanelStartPosition = new Vector3(0, -500f, 0f);
      Transform canvasGroupTransf = canvasGroup.transform;
      canvasGroupTransf.localPosition = gameOverPanelStartPosition - new Vector3(0f, 3000f);
      gameObject.SetActive (true);

      return Facade.Instance.actionQueue.PushAction(deltaTime =>
      {
         float animTime = .6f;
         timeCount4ShowAnim += deltaTime;
         if (timeCount4ShowAnim > animTime)
         {
            canvasGroupTransf.localPosition = Vector3.zero;
            canvasGroup.alpha = 1f;
            return true;
         }
         else
         {
            canvasGroup.alpha = timeCount4ShowAnim / animTime;
            canvasGroupTransf.localPosition = Vector3.Lerp(gameOverPanelStartPosition, Vector3.zero ,  timeCount4ShowAnim / animTime);
            return false;
         }
      });
   }

   /// <summary>
   /// Hides every crown, then gives each earned crown three sibling nodes under targetNode: delayed
   /// sound, gradient colour and scale pop. Each is offset by crownAnimTime × i, so the crowns
   /// appear one after another. For example, with a 0.3 s anim time the third crown starts at 0.6
   /// s.
   /// </summary>
   void PlayCrownAnimAndShowGotCrown(int crown, ActionQueue.Node targetNode)
   {
      for (int i = 0; i != crownImage.Length; i++)
      {
         crownImage[i].gameObject.SetActive(false);
      }
      if (crown != 0)
      {
         // Stops at the earned count or at Stage.crownMaxNum, whichever comes first; crownImage
         // must have that many entries.
         for (int i = 0; i != crown && i != Stage.crownMaxNum; i++)
         {
            ScaleAction scaleAction = new ScaleAction();
            scaleAction.Init(crownAnimTime, crownAnimCurve, crownAnimCurve, null, crownImage[i].transform, crownAnimTime * i);
            ActionQueue.Node auNode = new ActionQueue.Node().PushAction(dt =>
               {
                  Facade.Instance.PlaySound("Ending-Crowns");
                  return true;
               }
            );
            ActionQueue.Node delayNode = new ActionQueue.Node().PushAction(new DelayAction(crownAnimTime * i).Update);
            delayNode.Attacth2SelfNextNode(auNode);
            targetNode.Attacth2SelfNextNode(delayNode);
            targetNode.Attacth2SelfNextNode(new ActionQueue.Node().PushAction(new ImageColorAction(crownImage[i], crownShowGradient, crownAnimTime, crownAnimTime * i).Update));
            targetNode.Attacth2SelfNextNode(new ActionQueue.Node().PushAction(scaleAction.Update));
         }
         // A full set adds sound and flowers after crownAnimTime × 3 + 0.55 s. The extra 2 s delay
         // goes on the main queue, not under targetNode.
         if (crown >= Stage.crownMaxNum)
         {
            ActionQueue.Node delayNode = new ActionQueue.Node().PushAction(new DelayAction(crownAnimTime * 3f + .55f).Update);
            ActionQueue.Node auNode = new ActionQueue.Node().PushAction(
               dt =>
               {
                  Facade.Instance.PlaySound("HigherScore");
                  Facade.Instance.PlayFlower();
                  return true;
               }
            );
            delayNode.Attacth2SelfNextNode(auNode);
            targetNode.Attacth2SelfNextNode(delayNode);
            // add delay here
            Facade.Instance.actionQueue.PushAction(new DelayAction(2f).Update);
         }
      }
   }

   /// <summary>
   /// Same sequence as the crowns, but capped at a fixed 3 and reusing the crown curve, gradient
   /// and timing.
   /// </summary>
   void PlayCupAnimAndShowGotCup(int cup, ActionQueue.Node targetNode)
   {
      for (int i = 0; i != cupImage.Length; i++)
      {
         cupImage[i].gameObject.SetActive(false);
      }
      if (cup != 0)
      {
         // Stops at the earned count or at 3; cupImage must hold at least that many images.
         for (int i = 0; i != cup && i != 3; i++)
         {
            ScaleAction scaleAction = new ScaleAction();
            scaleAction.Init(crownAnimTime, crownAnimCurve, crownAnimCurve, null, cupImage[i].transform, crownAnimTime * i);
            ActionQueue.Node auNode = new ActionQueue.Node().PushAction(dt =>
               {
                  Facade.Instance.PlaySound("Ending-Crowns");
                  return true;
               }
            );
            ActionQueue.Node delayNode = new ActionQueue.Node().PushAction(new DelayAction(crownAnimTime * i).Update);
            delayNode.Attacth2SelfNextNode(auNode);
            targetNode.Attacth2SelfNextNode(delayNode);
            targetNode.Attacth2SelfNextNode(new ActionQueue.Node().PushAction(new ImageColorAction(cupImage[i], crownShowGradient, crownAnimTime, crownAnimTime * i).Update));
            targetNode.Attacth2SelfNextNode(new ActionQueue.Node().PushAction(scaleAction.Update));
         }
         if (cup >= 3)
         {
            ActionQueue.Node delayNode = new ActionQueue.Node().PushAction(new DelayAction(crownAnimTime * 3f + .55f).Update);
            ActionQueue.Node auNode = new ActionQueue.Node().PushAction(
               dt =>
               {
                  Facade.Instance.PlaySound("HigherScore");
                  Facade.Instance.PlayFlower();
                  return true;
               }
            );
            delayNode.Attacth2SelfNextNode(auNode);
            targetNode.Attacth2SelfNextNode(delayNode);
            // add delay here
            Facade.Instance.actionQueue.PushAction(new DelayAction(2f).Update);
         }
      }
   }

   /// <summary>
   /// The list holds the indices of earned reward slots, in order and assumed consecutive. Slots
   /// below the first index are skipped, and earned slots play a diamond payout. Later slots only
   /// slide in as hints and then slide out together at the end. For example, with list [2, 3] and 5
   /// slots, slots 2 and 3 pay out, and slot 4 slides to y = -48 over (−48 + 480) / 500 = 0.864 s.
   /// </summary>
   void GetRewardDiamondAfterShowRewardDimaondHint(List<int> list, ActionQueue.Node targetNode, int finalRewardCount)
   {
      for (int i = 0; i != finalRewardDiamondHint.Length; i++)
      {
         finalRewardDiamondHint[i].gameObject.SetActive(false);
      }
      // An empty list leaves all hints hidden and queues nothing.
      if (list.Count == 0)
      {
         return;
      }
      // A fresh root node on the queue; node then walks forward so that each slot chains after the
      // previous one.
      ActionQueue.Node node = Facade.Instance.actionQueue.PushNode(new ActionQueue.Node());
      int rewardBeginIdx = -1;
      int rewardEndIdx = -1;
      Vector3 lastTargetUISoureCreditPosRotaion = new Vector3(0f, -48f, 0f);
      Vector3 holder4MoveHelper = new Vector3(0f, -480f, 0f);
      List<ActionQueue.Node> moveOutsideDriven = new List<ActionQueue.Node>();
      for (int i = 0; i != finalRewardCount; i++)
      {
         // 在第几个元素开始奖励钻石
         if (list[0] == i)
         {
            rewardBeginIdx = i;
         }
         // 最后一个得到了钻石的奖励元素
         if (list[list.Count - 1] == i)
         {
            rewardEndIdx = i;
         }
         if (rewardBeginIdx == -1)
         {
            continue;
         }
         Transform elementTf = finalRewardDiamondHint[i].transform;
         // 是最后一个奖励元素时被驱动的动画，或者连续的两个
         if (rewardEndIdx == -1 || rewardEndIdx == i)
         {
            Transform diamondIcon = elementTf.Find("Diamond");
            diamondIcon.gameObject.SetActive(true);
            var moveHintTitle2Target = new MoveAction();
            moveHintTitle2Target.Init(elementTf, rewardDimaondHintMoveTime, holder4MoveHelper, lastTargetUISoureCreditPosRotaion, false, () =>
            {
               diamondIcon.gameObject.SetActive(false);
            });
            ActionQueue.Node hintTargetAnim = new ActionQueue.Node()
            .PushAction(moveHintTitle2Target.Update)
            .PushAction(new CanvasGroupAlphaAction(finalRewardDiamondHint[i], diamondRewardShowGradient, rewardDimaondHintMoveTime).Update);
            node.Attacth2SelfNextNode(hintTargetAnim);

            Vector2 diamondTargetFly2Pos = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(Facade.Instance.AnimElementRect, RectTransformUtility.WorldToScreenPoint(Facade.Instance.cacheMainCamera, Facade.Instance.PlayerItemPanelDiamondImageTransf.position), Facade.Instance.cacheMainCamera, out diamondTargetFly2Pos);
            GameObjectPool flyDiamondPool = Facade.Instance.GetFlyDiamondPool();
            // Offsetting i by rewardBeginIdx turns the slot into a position in the list, so
            // list[0] pays the first earned slot.
            int getRewardCount = StageManager.rewardDiamond[list[i - rewardBeginIdx]];
            int remainder = getRewardCount % 4;
            // Splits the reward into four flying pieces, with the remainder on the last. For
            // example, 10 gives 2, 2, 2, 4, so the four DiamondUP calls add exactly the full
            // reward.
            int[] allocateDiamondCount = new int[] { getRewardCount / 4, getRewardCount / 4, getRewardCount / 4, (getRewardCount / 4) + remainder };
            for (int j = 0; j != 4; j++)
            {
               GameObject fD1 = flyDiamondPool.AllocateDontActive();
               fD1.transform.localScale = AnimElementPanel.diamondSize[j];
               MoveAction moveFD1Disperse = new MoveAction();
               Vector3 diamondPos = lastTargetUISoureCreditPosRotaion + diamondIcon.localPosition;
               Vector3 targetDesperseFlyPos = diamondPos + AnimElementPanel.disperseOffset[j];
               moveFD1Disperse.Init(fD1.transform, flyDiamondDisperseTime, diamondPos, targetDesperseFlyPos, false, null);
               var node_disperse = new ActionQueue.Node();
               node_disperse.PushAction(moveFD1Disperse.Update);
               hintTargetAnim.Attacth2SelfNextNode(node_disperse);

               Move2TargetFixUI moveFD1 = new Move2TargetFixUI();
               // The flight time comes from the icon position measured here, while the piece
               // itself follows GetPlayerDiamondPos.
               float flyTime = Vector3.Distance(targetDesperseFlyPos, diamondTargetFly2Pos) / flyDiamondMoveSpeed;
               int gotRewardCount = allocateDiamondCount[j];
               moveFD1.Init(fD1.transform, flyTime, targetDesperseFlyPos, GetPlayerDiamondPos, false, () =>
               {
                  Facade.Instance.DiamondUP(gotRewardCount);
                  flyDiamondPool.Recycle(fD1);
                  Facade.Instance.PlaySound("ManyDiamond");
               }, false, AnimElementPanel.flyMove2PlayerItemDelay[j]);
               var node_moveFD1 = new ActionQueue.Node();
               node_moveFD1.PushAction(moveFD1.Update);
               node_disperse.Attacth2SelfNextNode(node_moveFD1);
               // Add click anim for diamond icon
               ScaleAction scaleDiamondIcon = new ScaleAction();
               scaleDiamondIcon.Init(0.15f, diamondAnimCurve, diamondAnimCurve, null, Facade.Instance.PlayerItemPanelDiamondImageTransf);
               node_moveFD1.Attacth2SelfNextNode(new ActionQueue.Node().PushAction(scaleDiamondIcon.Update));
               MoveAction parentOutSideDriven = new MoveAction();
               parentOutSideDriven.Init(elementTf, 0.5f, lastTargetUISoureCreditPosRotaion, lastTargetUISoureCreditPosRotaion + new Vector3(-1000f, 0f), true, null, false, 0.4f);
               node_disperse.Attacth2SelfNextNode(new ActionQueue.Node()
               .PushAction(parentOutSideDriven.Update)
               .PushAction(new CanvasGroupAlphaAction(finalRewardDiamondHint[i], diamondRewardHideGradient, 0.5f, .4f).Update));
               // After the loop, node is the fourth piece's scatter node, so the next slot's
               // animation waits for that scatter to finish.
               node = node_disperse;
            }
         }
         else
         {
            Transform diamondIcon = elementTf.Find("Diamond");
            diamondIcon.gameObject.SetActive(true);
            Vector3 targetElementBaseUIPos = new Vector3(0, -48 - (i - rewardEndIdx - 1) * 140, 0f);
            // The slide runs at 500 units per second from y = -480. A slot one row further down
            // sits 140 units lower and so gets a shorter time.
            float persistTime = ((targetElementBaseUIPos.y - holder4MoveHelper.y) / 500f);
            MoveAction moveOutSide2Target = new MoveAction();
            moveOutSide2Target.Init(elementTf, persistTime, holder4MoveHelper, targetElementBaseUIPos, false, null, false, 0f);
            finalRewardDiamondHint[i].alpha = 1f;
            ActionQueue.Node targetElementBaseUIPosAnim = new ActionQueue.Node()
            .PushAction(moveOutSide2Target.Update);
            node.Attacth2SelfNextNode(targetElementBaseUIPosAnim);
            node = targetElementBaseUIPosAnim;

            MoveAction moveTarget2OutSide = new MoveAction();
            moveTarget2OutSide.Init(elementTf, persistTime, targetElementBaseUIPos, holder4MoveHelper, true, null, false, .5f);
            moveOutsideDriven.Add(new ActionQueue.Node()
            .PushAction(moveTarget2OutSide.Update)
            .PushAction(new CanvasGroupAlphaAction(finalRewardDiamondHint[i], diamondRewardHideGradient, persistTime, .5f).Update));
         }
      }
      // The slide-outs of the hint-only slots all hang off the last node, so they start together
      // after every slide-in has run.
      foreach (var item in moveOutsideDriven)
      {
         node.Attacth2SelfNextNode(item);
      }
   }

   /// <summary>
   /// Converts the diamond icon's world position to screen space and then into AnimElementRect
   /// local space. It is evaluated when called, so flying pieces can track the icon; the Vector2
   /// becomes a Vector3 with z = 0.
   /// </summary>
   Vector3 GetPlayerDiamondPos()
   {
      Vector2 pos = Vector2.zero;
      RectTransformUtility.ScreenPointToLocalPointInRectangle(Facade.Instance.AnimElementRect, RectTransformUtility.WorldToScreenPoint(Facade.Instance.cacheMainCamera, Facade.Instance.PlayerItemPanelDiamondImageTransf.position), Facade.Instance.cacheMainCamera, out pos);
      return pos;
   }

   /// <summary>
   /// Registers the listeners once. They read fields that each Show call refreshes, so they act on
   /// the latest result.
   /// </summary>
   void Start()
   {
      nextStageButtonGO.GetComponent<Button>().onClick.AddListener (()=>
         {
            bool succ = Facade.Instance.OnGameStageClickNextStage(m_NextStageID);
            // The play event is sent with "1" whether or not the move succeeds; NewPlay is sent
            // only on success.
            PushEventButton.PushEvent("207_NP_" + m_NextStageID, "1", string.Empty, PushEventButton.PushEventType.Play.ToString());
            if (succ)
            {
               PushEventButton.PushEvent(PushEventButton.PushEventType.NewPlay.ToString(), new Dictionary<string, string>{{"sid", m_NextStageID.ToString()}, {"p", "nextplay"}, {"u", Facade.Instance.GetUserInfo}});
            }
         }
      );

      Button doubleRewardButton = doubleRewardButtonGO.GetComponent<Button>();
      doubleRewardButtonGO.GetComponent<Button>().onClick.AddListener (()=>
         {
            PushEventButton.PushEvent(PushEventButton.PushEventType.TripleRewards.ToString());
            PushEventButton.PushEvent("207", "410", "506", PushEventButton.PushEventType.AD.ToString());
            // The button becomes non-interactable when an ad is ready and stays clickable
            // otherwise; the ad callback below sets it back to interactable.
            doubleRewardButton.interactable = !AdsManager.Instance.IsRewardReady();
            bShowDoublePanel = false;
            doubleRewardHintPanel.SetActive(false);
            AdsEvent.m_DiamondStartTransf = doubleRewardButton.transform;
            EventHandler.ExecuteEvent<string, PushEventButton.AdButton, string>("ShowRewardAD", "r_double", PushEventButton.AdButton.AD207_506, string.Empty);
         }
      );
      // The shared ad callback fires both when the reward is given and when it is abandoned.
      // Either way the multiplier button is removed and next or restart is restored, based on a
      // fresh next-stage lookup. The handler is kept so that OnDestroy can take it off the static
      // event.
      onDoubleItemGiveOrAbandon = () =>
            {
               Facade.Instance.actionQueue.PushAction(_ =>
               {
                  doubleRewardButtonGO.SetActive(false);
                  doubleRewardButton.interactable = true;
                  m_NextStageID = Facade.Instance.GetNextStageID();
                  if (m_NextStageID == -1)
                  {
                     restartButtonGO.SetActive(true);
                  }
                  else
                  {
                     nextStageButtonGO.SetActive(true);
                  }
                  return true;
               });
            };
      AdsEvent.onDidGiveOrAbandon_GameOverPanel_DoubleItem_CallBack += onDoubleItemGiveOrAbandon;

      restartButtonGO.GetComponent<Button>().onClick.AddListener (()=>
         {
            // Runs before the restart attempt, and the restart event records "1" or "0" from its
            // result.
            Facade.Instance.actionQueue.PushTime(10000f);
            bool succ = Facade.Instance.TryRestartStage();
            PushEventButton.PushEvent("207_RP_" + Facade.Instance.NowStageID, succ ? "1" : "0", string.Empty, PushEventButton.PushEventType.Play.ToString());
            if (succ)
            {
               PushEventButton.PushEvent(PushEventButton.PushEventType.NewPlay.ToString(), new Dictionary<string, string>{{"sid", Facade.Instance.NowStageID.ToString()}, {"p", "restart"}, {"u", Facade.Instance.GetUserInfo}});
            }
         }
      );
         
      freeDiamondButton.onClick.AddListener(() =>
         {
            PushEventButton.PushEvent("207", "410", "520", PushEventButton.PushEventType.AD.ToString());
         });

      // Quit and Escape share this logic. While the offer is showing, the first press clears the
      // flag and shows the hint panel, and the next press returns to the menu.
      quitButton.onClick.AddListener (()=>
         {
            if (bShowDoublePanel == true)
            {
               bShowDoublePanel = false;
               doubleRewardHintPanel.gameObject.SetActive(true);
            }
            else
            {
               Facade.Instance.Stage2MenuScene ();
            }
         }
      );

      quitButton.GetComponent<EscapeListener>().action.AddListener(() =>
         {
            if (bShowDoublePanel == true)
            {
               bShowDoublePanel = false;
               doubleRewardHintPanel.gameObject.SetActive(true);
            }
            else
            {
               Facade.Instance.Stage2MenuScene ();
            }
         });

      // Toggles the stage's collect flag, updates the icon, shows a localized confirmation,
      // notifies listeners with the stage id and new state, and logs the matching event.
      collectBtn.onClick.AddListener(() =>
         {
            nowStage.collect = !nowStage.collect;
            collectImage.sprite = nowStage.collect ? collectSprite : normalCollectSprite;
            Facade.Instance.ShowMessagePanel(nowStage.collect ? SimpleLocalization.Instance.GetTextFixArabic("add_success") : SimpleLocalization.Instance.GetTextFixArabic("add_cancel"), false, true, 3);
            EventHandler.ExecuteEvent<int, bool>("ChangeCollectState", nowStage.id, nowStage.collect);
            PushEventButton.PushEvent(nowStage.collect ? PushEventButton.PushEventType.Collect.ToString() : PushEventButton.PushEventType.CollectCancel.ToString(), new Dictionary<string, string>
            {{"u", Facade.Instance.GetUserInfo}, { "sid", nowStage.id.ToString() }, { "p", "207" }});
         }
      );
   }

   void OnDestroy()
   {
      // Removes the delegate that Start added to the static event; left in place, the event would
      // keep a reference to the destroyed panel and its buttons.
      AdsEvent.onDidGiveOrAbandon_GameOverPanel_DoubleItem_CallBack -= onDoubleItemGiveOrAbandon;
   }
}
