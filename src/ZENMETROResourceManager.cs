using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the game's data at start-up (stage table, lottery configs, leaderboard ids) and its clips:
/// the bundled ones of ClipAssets (sound effects) are in memory from the start, the stage clips
/// named in the clip table (Resources "ClipConfig", "clipName \t path") are local assets loaded on
/// request. Requests for one clip share one load; each LoadActionMode keeps its own callbacks.
/// </summary>
public class ZENMETROResourceManager : MonoBehaviour
{
    /// <summary>
    /// Stages whose clips the next PreLoadClip loads; filled by StageConfig and Facade.
    /// </summary>
    public static List<Stage> preLoadStageList = new List<Stage>();

    /// <summary>
    /// True from LoadAsyn until the stage table and the lottery configs are handed to Facade.
    /// </summary>
    public bool isLoading;

    private ClipAssets clipAssets;
    private Dictionary<string, string> clipPathDict;
    private Dictionary<string, int> clipStageIDDict = new Dictionary<string, int>();
    private Dictionary<string, LoadActionGroup> loadingDict = new Dictionary<string, LoadActionGroup>();

    private void Awake()
    {
        EventHandler.RegisterEvent<int, string, LoadActionMode, string>("CreateLoadClipTask", CreateLoadClipTask);
    }

    public void LoadAsyn(PlayerData playerData)
    {
        isLoading = true;
        StartCoroutine(TaskLoad(playerData));
    }

    private IEnumerator TaskLoad(PlayerData playerData)
    {
        clipAssets = Resources.Load<ClipAssets>("ClipAssets");
        clipPathDict = ConfigRead2DictHelper.Read(Resources.Load<TextAsset>("ClipConfig").text);
        yield return null;

        // StageConfig asks Facade for the stage icons, which come from GetStageIconSprite.
        StageConfig stageConfig = new StageConfig(Resources.Load<TextAsset>("StageConfig").text, playerData);
        foreach (var pair in stageConfig.stagedic)
        {
            clipStageIDDict[pair.Value.clipName] = pair.Key;
        }
        Facade.Instance.SetStageConfig(stageConfig);
        EventHandler.ExecuteEvent<string, StageConfig>("UpdateRankID", Resources.Load<TextAsset>("games-ids").text, stageConfig);
        Facade.Instance.SetLotteryConfig(Resources.Load<LotteryConfig>("LotteryConfig"));
        Facade.Instance.SetLotteryCycleConfig(Resources.Load<LotteryCycleConfig>("LotteryCycleConfig"));
        isLoading = false;
    }

    /// <summary>
    /// Null until the clip is in memory.
    /// </summary>
    public AudioClip GetClip(string clipName)
    {
        return clipAssets.GetClip(clipName);
    }

    public bool HasLocalClipAsset(string clipName)
    {
        return clipAssets.HasClip(clipName) || clipPathDict.ContainsKey(clipName);
    }

    /// <summary>
    /// Any callback may be null. A second request for a clip that is loading joins that load; one
    /// with the same mode replaces the earlier callbacks of that mode.
    /// </summary>
    public void LoadClipResAsyn(string clipName, Action<float> onProgress, Action onSuccess, Action<string> onFailed, LoadActionMode mode, string trigger)
    {
        PushEventButton.PushEventClipRequest(GetStageID(clipName), trigger);
        LoadActionGroup group;
        bool start = !loadingDict.TryGetValue(clipName, out group);
        if (start)
        {
            group = new LoadActionGroup();
            loadingDict.Add(clipName, group);
        }
        group.loadActionDict[mode] = new LoadAction { onProgress = onProgress, onSuccess = onSuccess, onFailed = onFailed, trigger = trigger };
        // Started after the callbacks are in, since a clip that needs no loading finishes at once.
        if (start)
        {
            StartCoroutine(TaskLoadClip(clipName, group));
        }
    }

    private IEnumerator TaskLoadClip(string clipName, LoadActionGroup group)
    {
        float startTime = Time.time;
        AudioClip clip = clipAssets.GetClip(clipName);
        string path;
        if (clip == null && clipPathDict.TryGetValue(clipName, out path))
        {
            foreach (LoadAction action in new List<LoadAction>(group.loadActionDict.Values))
            {
                if (action.onProgress != null)
                    action.onProgress(0f);
            }
            yield return null;
            clip = Resources.Load<AudioClip>(path);
            if (clip != null)
            {
                clipAssets.AddClip(clipName, clip);
            }
        }
        loadingDict.Remove(clipName);

        int stageID = GetStageID(clipName);
        int time = (int)(Time.time - startTime);
        foreach (LoadAction action in new List<LoadAction>(group.loadActionDict.Values))
        {
            if (clip != null)
            {
                if (action.onProgress != null)
                    action.onProgress(1f);
                if (action.onSuccess != null)
                    action.onSuccess();
                PushEventButton.PushEventClipRequsetSuccess(stageID, action.trigger, time);
            }
            else
            {
                if (action.onFailed != null)
                    action.onFailed("no clip " + clipName);
                PushEventButton.PushEventClipRequsetFailed(stageID, action.trigger, "no clip " + clipName, time);
            }
        }
    }

    /// <summary>
    /// Calls the failure callbacks of every request waiting for the clip now; the load goes on.
    /// </summary>
    public void CallLoadFailedAction(string clipName, string msg)
    {
        LoadActionGroup group;
        if (loadingDict.TryGetValue(clipName, out group))
        {
            foreach (LoadAction action in new List<LoadAction>(group.loadActionDict.Values))
            {
                if (action.onFailed != null)
                    action.onFailed(msg);
            }
        }
    }

    public void RemoveLoadAction(string clipName, LoadActionMode mode)
    {
        LoadActionGroup group;
        if (loadingDict.TryGetValue(clipName, out group))
        {
            group.loadActionDict.Remove(mode);
        }
    }

    /// <summary>
    /// Loads the clips of the stages in preLoadStageList and empties it.
    /// </summary>
    public void PreLoadClip()
    {
        foreach (Stage stage in preLoadStageList)
        {
            if (GetClip(stage.clipName) == null)
            {
                LoadClipResAsyn(stage.clipName, null, null, null, LoadActionMode.None, PushEventButton.ClipRequsetTrigger.OTHER);
            }
        }
        preLoadStageList.Clear();
    }

    /// <summary>
    /// The stage's XML (Resources "Stages/Stage_<id>"), which GameStageLoader builds the stage from.
    /// </summary>
    public string GetStageData(int stageID)
    {
        return Resources.Load<TextAsset>("Stages/Stage_" + stageID).text;
    }

    public Sprite GetSprite(string key)
    {
        return Resources.Load<Sprite>(key);
    }

    public Sprite GetStageIconSprite(string key)
    {
        return Resources.Load<Sprite>(key);
    }

    /// <summary>
    /// Raised by PopButtonADStage; reports back through events keyed by the stage id.
    /// </summary>
    private void CreateLoadClipTask(int stageID, string clipName, LoadActionMode mode, string trigger)
    {
        LoadClipResAsyn(clipName,
            x => EventHandler.ExecuteEvent<int, float>("UpdateClipLoadProgress", stageID, x),
            () => EventHandler.ExecuteEvent<int>("OnLoadClipTaskSuccess", stageID),
            x => EventHandler.ExecuteEvent<int, string>("OnLoadClipTaskFailed", stageID, x),
            mode, trigger);
    }

    private int GetStageID(string clipName)
    {
        int id;
        return clipStageIDDict.TryGetValue(clipName, out id) ? id : -1;
    }
}
