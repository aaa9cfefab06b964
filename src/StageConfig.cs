/*
 * Builds the stage catalogue from a tab-separated text table and merges each stage with the
 * player's saved progress. The constructor reads the version from row 0, localized daily-hot
 * titles from rows 1 to 7, stage rows from row 11 onward and recommended ids from row 8. It then
 * places VIP stages among the others, unlocks the crown stages that the player's total crowns
 * reach, restores collected stages and queues stage sprites for preloading. It also registers a
 * "ChangeCollectState" handler that rewrites the saved collection string. The query methods
 * afterwards read stageList for ordered display data and stagedic for lookup by id.
 */
using System.Collections.Generic;
using UnityEngine;


public class StageConfig
{
    public List<Stage> stageList;
    /// <summary>
    /// Holds every parsed stage row keyed by id, including VIP stages; Add throws if the table
    /// repeats an id.
    /// </summary>
    public Dictionary<int, Stage> stagedic = new Dictionary<int, Stage>();
    /// <summary>
    /// Filled once in the constructor, in saved order, with collected ids that parse and exist in
    /// stagedic; the "ChangeCollectState" handler changes only playerData.CollectList, not this
    /// list.
    /// </summary>
    public List<int> collectList4Init = new List<int>();
    /// <summary>
    /// One title per table row 1 to 7, in that order.
    /// </summary>
    public string[] dailyHotStage;

    private string versions;
    private PlayerData _playerData; 

    public StageConfig(string dataText, PlayerData playerData)
    {
        Debug.Log("StageConfig 初始化");
        _playerData = playerData;
        stageList = new List<Stage>();
        string[] dataLine = dataText.Split('\n');
        // The version is the first tab field of row 0.
        versions = dataLine[0].Split('\t')[0];
        Debug.Log("当前版本" + versions);

        // The language name is compared with the prefix of each "language:text" cell below.
        string languageType = SimpleLocalization.Instance.Language.ToString();
        dailyHotStage = new string[7];
        int dailyHotLen = 0;
        // Rows 1 to 7 fill dailyHotStage[0] to [6]; dailyHotLen always equals i - 1 here.
        for (int i = 1; i < 8; i++)
        {
            string[] row = dataLine[i].Split(new char[] { '\t', '\r' });
            bool isFound = false;
            // Column 0 is the fallback title and later columns are "language:text" pairs; empty
            // cells are skipped. For the row "Hot\tA:x\tB:y" and language B, the title becomes
            // "y".
            for (int j = 1; j != row.Length; j++)
            {
                if (row[j] == string.Empty)
                {
                    continue;
                }
                // Because the split is on every colon, only the text between the first and second
                // colon is kept.
                string[] values = row[j].Split(':');
                if (values[0] == languageType)
                {
                    isFound = true;
                    dailyHotStage[dailyHotLen] = values[1];
                    break;
                }
            }
            if (!isFound)
            {
                // 如果使用当前语言没有找到, 则默认
                dailyHotStage[dailyHotLen] = row[0];
            }
            dailyHotLen++;
        }


        List<Stage> vipStageList = new List<Stage>();
        var crownNum = 0;

        // Stage rows start at index 11; a row whose first cell is empty, such as a trailing blank
        // line, is skipped.
        for (int lineNum = 11/*关卡数据0起始行*/; lineNum < dataLine.Length; lineNum++)
        {
            var row = dataLine[lineNum].Split(new char[] { '\t', '\r' });
            if (row[0] == string.Empty)
            {
                continue;
            }
            Stage stage = new Stage();
            stage.id = int.Parse(row[0]);

            if (Facade.LogEnabled) Debug.Log(dataLine[lineNum]);
            
            // A serial of "-1" means the stage shows no number, and only such stages get a listen
            // window from columns 9 and 10.
            if (row[1] == "-1")
            {
                stage.Serialnumber = string.Empty;
                stage.StartListenTime = float.Parse(row[9]);
                stage.EndListenTime = float.Parse(row[10]);
            }
            else
            {
                stage.Serialnumber = row[1];
            }
            stage.stageName = row[2];
            stage.author = row[3];
            stage.diamondMaxNum = int.Parse(row[4]);

            // Column 5 selects the unlock rule: Crown reads its cost from column 6, Buy from
            // column 7, Free is saved as unlocked, and VIP copies the VIP flag into the saved
            // state in both directions. An unknown code leaves unlockType and unlocked at their
            // defaults.
            switch (row[5])
            {
                case "0":
                    stage.unlockType = Stage.UnlockType.Crown;
                    stage.unlockCrownNum = int.Parse(row[6]);
                    stage.unlocked = playerData.GetStageUnlocked(row[0]) == 1;
                    break;
                case "1":
                    stage.unlockType = Stage.UnlockType.Buy;
                    stage.unlockDiamondNum = int.Parse(row[7]);
                    // A VIP player sees Buy stages as unlocked without a purchase, but the saved
                    // flag is not written.
                    stage.unlocked = playerData.GetStageUnlocked(row[0]) == 1 || playerData.VIP == 1;
                    break;
                case "2":
                    stage.unlockType = Stage.UnlockType.Free;
                    stage.unlocked = true;

                    playerData.SetStageUnlocked(stage.id.ToString(), 1);
                    break;
                case "3":
                    stage.unlockType = Stage.UnlockType.VIP;
                    stage.unlocked = playerData.VIP == 1;
                    playerData.SetStageUnlocked(row[0], playerData.VIP);
                    break;
                case "4":
                    stage.unlockType = Stage.UnlockType.AD;
                    stage.unlocked = playerData.GetStageUnlocked(row[0]) == 1;
                    break;
                default:
                    break;
            }
            stage.StartColor = int.Parse(row[8]);
            // Stages without their own sprite use the "spr_Stage_-1" sprite.
            stage.stageimage = Facade.Instance.GetStageSprite("spr_Stage_" + stage.id);
            if (stage.stageimage == null)
            {
                stage.stageimage = Facade.Instance.GetStageSprite("spr_Stage_-1");
            }
            stage.lv = int.Parse(row[11]);
            stage.clipName = row[12];
            // Crowns from every stage, VIP ones included, are summed before the crown unlocks are
            // evaluated below.
            stage.gotCrownNum = playerData.GetCrown(row[0]);
            crownNum += stage.gotCrownNum;
            // VIP stages are held aside here and only reach stageList through the insertion loop
            // that follows.
            if (stage.unlockType != Stage.UnlockType.VIP)
            {
                stageList.Add(stage);
            }
            else
            {
                vipStageList.Add(stage);
            }
            stagedic.Add(stage.id, stage);
            playerData.GetTopScore(stage.id.ToString());

            // Clamps a saved diamond record to the stage's current maximum.
            if (playerData.GetStageTopDiamond(stage.id.ToString()) > stage.diamondMaxNum)
            {
                playerData.SetStageTopDiamond(stage.id.ToString(), stage.diamondMaxNum);
            }
        }

        //插入VIP图片
        int startIndex = 1;
        // On a later launch the first VIP stage goes to the top; otherwise each VIP stage is
        // inserted before the first Buy or AD stage at or after startIndex, and startIndex moves
        // past both. Example, first launch with [F,F,B,F,A] and VIP stages V and W: V lands at
        // index 2, startIndex becomes 4, and W lands at index 5 before A. A VIP stage that finds
        // no such stage stays out of stageList.
        for (int i = 0; i != vipStageList.Count; i++)
        {
            if (i == 0 && !Facade.Instance.IsFirstOpenGame)
            {
                stageList.Insert(0, vipStageList[i]);
                startIndex = 1;
            }
            else
            {
                for (int j = startIndex; j < stageList.Count; j++)
                {
                    if (stageList[j].unlockType == Stage.UnlockType.Buy || stageList[j].unlockType == Stage.UnlockType.AD)
                    {
                        stageList.Insert(j, vipStageList[i]);
                        startIndex = j + 2;
                        break;
                    }
                }
            }
        }

        //遍历得到解锁关卡的lv等级
        int lv = 1;
        // Every crown stage whose cost the total reaches is unlocked and saved, and lv becomes the
        // highest lv among them. Example: 12 crowns and stages costing 0 and 10 at lv 1 and 2,
        // plus one costing 20 at lv 3, unlock the first two and give lv 2.
        foreach (Stage stage in stageList)
        {
            if (stage.unlockType == Stage.UnlockType.Crown && crownNum >= stage.unlockCrownNum)
            {
                if (stage.lv >= lv) lv = stage.lv;
                playerData.SetStageUnlocked(stage.id.ToString(), 1);
                stage.unlocked = true;
            }
        }

        //初始化收藏列表
        string[] intArrayList = playerData.CollectList.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        // Entries that are not numbers or name no known stage are dropped.
        int intArrayListID = -1;
        Stage collectStage = null;
        foreach (string s in intArrayList)
        {
            if (int.TryParse(s, out intArrayListID) && stagedic.TryGetValue(intArrayListID, out collectStage))
            {
                collectList4Init.Add(intArrayListID);
                collectStage.collect = true;
            }
        }

        //预加载图片
        for (int i = 2; i <= lv + 1; i++)
        {
            ZENMETROResourceManager.preLoadStageList.AddRange(GetStageByLv(i));
        }
        Debug.Log("预加载数量 " + ZENMETROResourceManager.preLoadStageList.Count);


        // Adding prepends ",id", so the saved string begins with a comma. Adding twice stores the
        // id twice, and removing drops every copy. When the last id is removed the string is
        // stored empty, otherwise it is rebuilt with a leading comma.
        EventHandler.RegisterEvent<int, bool>("ChangeCollectState", (int _id, bool _collect) =>
        {
            if (_collect)
            {
                playerData.CollectList = "," + _id + playerData.CollectList;
            }
            else
            {
                string idText = _id.ToString();
                List<string> ids = new List<string>(playerData.CollectList.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries));
                ids.RemoveAll(x => x == idText);
                playerData.CollectList = ids.Count == 0 ? string.Empty : "," + string.Join(",", ids.ToArray());
            }
        });

        //初始化推荐
        string[] recommendArrayList = dataLine[8].Split(new char[] { '\t', '\r' });
        int recommendID = -1;
        Stage recommendStage = null;
        foreach (string s in recommendArrayList)
        {
            if (int.TryParse(s, out recommendID) && stagedic.TryGetValue(recommendID, out recommendStage))
            {
                recommendStage.recommend = true;
            }
        }
    }

    public bool HasStageID(int id)
    {
        return stagedic.ContainsKey(id);
    }

    /// <summary>
    /// Returns null for an unknown id after sending a GetStageFailed event that carries the id as
    /// "sid".
    /// </summary>
    public Stage this[int value]
    {
        get
        {
            Stage stage = null;
            if (stagedic.TryGetValue(value, out stage))
            {
                return stage;
            }
            PushEventButton.PushEventType ev = PushEventButton.PushEventType.GetStageFailed;
            string eventName = ev.ToString();
            var pv = new Dictionary<string, string>();
            pv.Add("sid", value.ToString());
            PushEventButton.PushEvent(eventName, pv);
            return null;
        }
    }

    /// <summary>
    /// Sums the saved unlock values of the stages in stageList only, so VIP stages left out of that
    /// list are not counted.
    /// </summary>
    public int UnlockCount(PlayerData playerData)
    {
        int count = 0;
        foreach (Stage stage in stageList)
        {
            count += playerData.GetStageUnlocked(stage.id.ToString());
        }
        return count;
    }

    /// <summary>
    /// Checks the saved flag rather than the in-memory state, and returns true when stageList holds
    /// no Buy stage.
    /// </summary>
    public bool CheckUnlockAllDiamondsStage(PlayerData playerData)
    {
        foreach (Stage stage in stageList)
        {
            if (stage.unlockType == Stage.UnlockType.Buy)
            {
                if (playerData.GetStageUnlocked(stage.id.ToString()) == 0)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Scans stageList and returns a new list on each call.
    /// </summary>
    public List<Stage> GetStageByLv(int lv)
    {
        List<Stage> canPreLoadList = new List<Stage>();
        foreach (Stage stage in stageList)
        {
            if (stage.lv == lv)
            {
                canPreLoadList.Add(stage);
            }
        }
        return canPreLoadList;
    }


	/// <summary>
	/// Reads the in-memory unlocked flags over stagedic, so VIP stages missing from stageList are
	/// covered too.
	/// </summary>
	public bool AllUnlockExVIP()
	{
		foreach (var stagePair in stagedic)
		{
			if (stagePair.Value.unlockType == Stage.UnlockType.VIP)
			{
				continue;
			}

			if (!stagePair.Value.unlocked)
			{
				return false;
			}
		}
		return true;
	}
}
