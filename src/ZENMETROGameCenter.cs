/*
 * Connects the game to Google Play Games for sign-in, leaderboards and one cloud save slot. Other
 * code reaches it through named EventHandler events, and save and load requests become
 * DataHandleTask entries that Update runs one at a time, only while the game is in the Play state.
 * Each asynchronous callback checks that its task is still nowTask, so results of a task that
 * timed out are dropped. A successful login queues a load, the load sets sync, and once synced
 * Update queues an automatic save about every 120 seconds.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class ZENMETROGameCenter : MonoBehaviour
{
    /// <summary>
    /// FIFO queue; the head entry is the running task, removed by Update only after its finish
    /// callback has run.
    /// </summary>
    public System.Collections.Generic.List<DataHandleTask> dataHandleTaskList = new List<DataHandleTask>();

    /// <summary>
    /// None means idle; Runing means the head task is waiting on a callback; Success or Fail tells
    /// Update to finish the head task.
    /// </summary>
    private DataHandleTaskState nowDataHandleTaskState = DataHandleTaskState.None;
    /// <summary>
    /// Identity of the task whose callbacks may still change state; cleared on timeout.
    /// </summary>
    private DataHandleTask nowTask;

    public ConnectState connectState = ConnectState.None;

    /// <summary>
    /// False at startup and from the start of each load until a load's data has been read and
    /// handed out; saves that ask to wait for sync fail while it is false.
    /// </summary>
    private bool sync;

    /// <summary>
    /// Maps leaderboard resource names such as leaderboard_crown to leaderboard IDs; filled by
    /// LoadLeaderboardID.
    /// </summary>
    Dictionary<string, string> stageBoard = new Dictionary<string, string>();

    string saveFileName = "default";

    private string saveLog = string.Empty;

    /// <summary>
    /// Time.time after which Update may queue an automatic save; pushed 120 seconds ahead each time
    /// a task finishes.
    /// </summary>
    private float saveTime = 120;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // Registered in Awake rather than Init, so it listens from the moment the object exists.
        EventHandler.RegisterEvent<string, StageConfig>("UpdateRankID", LoadLeaderboardID);
    }

    public void Init()
    {
        //取得積分前初始積分模組
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .EnableSavedGames()
           .Build();

        // The configuration must be set before Activate makes Play Games the Social platform, and
        // Login then goes through Social.localUser.
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();
        Login();

        EventHandler.RegisterEvent("ShowRank", TryShowLeaderboardUI);
        EventHandler.RegisterEvent<int, string, int>("SendStageScore2Rank", PostStageScore2Leaderboard);
        EventHandler.RegisterEvent<int, string>("ShowStageRankByName", TryShowStageLeaderboardUI);
        EventHandler.RegisterEvent<int>("PostCrown2Rank", (crownNum) => { PostStageScore2Leaderboard(0, "crown", crownNum); });
        EventHandler.RegisterEvent("LoadCrownRank", LoadCrownRank);
        // Requests are only queued here; Update starts them, so a caller's action runs on a later
        // frame with true for success.
        EventHandler.RegisterEvent<string, bool, System.Action<bool>>("SaveGame", (_data, _waitSync, _action) =>
        {
            dataHandleTaskList.Add(new DataHandleTask
            {
                type = DataHandleTaskType.Save,
                finish = _action,
                paramArray = new object[] { _data, _waitSync }
            });
        });
        EventHandler.RegisterEvent<System.Action<bool>>("LoadSave", (_action) =>
        {
            dataHandleTaskList.Add(new DataHandleTask
            {
                type = DataHandleTaskType.Load,
                finish = _action,
                paramArray = null
            });
        });
        // Hands a listener the latest status text, the same text broadcast through
        // OnSaveDataStateUpdate.
        EventHandler.RegisterEvent<GameCenterStateListener>("PostData2GameCenterListener", (listener) =>
        {
            listener.UpdateSaveLog(saveLog);
        });
    }

    void SaveFile(string data, bool waitSync, DataHandleTask from)
    {
        // Each early exit marks the task failed synchronously; Update finishes it on the next Play
        // frame.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            nowDataHandleTaskState = DataHandleTaskState.Fail;
            return;
        }

        if (connectState != ConnectState.Login)
        {
            nowDataHandleTaskState = DataHandleTaskState.Fail;
            // Only an idle connection starts a new login; while Connecting the save just fails.
            if (connectState == ConnectState.None)
                Login();
            return;
        }

        // waitSync saves, including the automatic one, are refused until the cloud copy has been
        // loaded since the last LoadFile began.
        if (waitSync && !sync)
        {
            nowDataHandleTaskState = DataHandleTaskState.Fail;
            return;
        }

        saveLog = "OpenSaveFile";
        Debug.Log(saveLog);
        EventHandler.ExecuteEvent<string>("OnSaveDataStateUpdate", saveLog);
        var savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        // UseLongestPlaytime keeps whichever conflicting snapshot reports more played time, which
        // OpenSaveFileCallback sets from install time.
        savedGameClient.OpenWithAutomaticConflictResolution(
            saveFileName,
            DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseLongestPlaytime,
            (status, game) =>
            {
                if (from == nowTask)
                {
                    OpenSaveFileCallback(from, data, status, game);
                }
            });
    }

    void OpenSaveFileCallback(DataHandleTask from, string saveData, SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (from != nowTask)
            return;
        saveLog = "OpenSaveFileCallback : " + status;
        Log(saveLog);
        EventHandler.ExecuteEvent<string>("OnSaveDataStateUpdate", saveLog);
        if (status == SavedGameRequestStatus.Success)
        {
            // Empty or null data counts as a successful save without writing anything.
            if (!string.IsNullOrEmpty(saveData))
            {
                saveLog = "CallSaveFile";
                Log(saveLog);
                EventHandler.ExecuteEvent<string>("OnSaveDataStateUpdate", saveLog);
                var data = Encoding.UTF8.GetBytes(saveData);

                var savedGameClient = PlayGamesPlatform.Instance.SavedGame;

                System.DateTime now = System.DateTime.Now;
                // Played time is written as the span since Facade's install time, the figure the
                // conflict strategy compares; the description is the local time of the save.
                SavedGameMetadataUpdate update =
                    new SavedGameMetadataUpdate.Builder().WithUpdatedDescription(now.ToString())
                    .WithUpdatedPlayedTime(now - Facade.Instance.InstallTime).Build();

                // The commit callback finishes the task through SaveFileCallback, which again
                // ignores a task that is no longer current.
                savedGameClient.CommitUpdate(game, update, data, (commitStatus, savedGame) =>
                {
                    SaveFileCallback(from, commitStatus, savedGame);
                });
            }
            else
            {
                saveLog = "SaveFileFinish";
                Log(saveLog);
                EventHandler.ExecuteEvent<string>("OnSaveDataStateUpdate", saveLog);
                nowDataHandleTaskState = DataHandleTaskState.Success;
            }
        }
        else
        {
            nowDataHandleTaskState = DataHandleTaskState.Fail;
        }
    }

    void SaveFileCallback(DataHandleTask from, SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (from != nowTask)
            return;
        saveLog = "SaveFileCallback:" + status;
        Log(saveLog);
        EventHandler.ExecuteEvent<string>("OnSaveDataStateUpdate", saveLog);
        if (status == SavedGameRequestStatus.Success)
        {
            nowDataHandleTaskState = DataHandleTaskState.Success;
        }
        else
        {
            nowDataHandleTaskState = DataHandleTaskState.Fail;
        }
    }

    void LoadFile(DataHandleTask from)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (from == nowTask)
            {
                nowDataHandleTaskState = DataHandleTaskState.Fail;
            }
            return;
        }

        if (connectState != ConnectState.Login)
        {
            if (from == nowTask)
            {
                nowDataHandleTaskState = DataHandleTaskState.Fail;
            }
            if (connectState == ConnectState.None)
                Login();
            return;
        }

        // sync drops here and comes back only in HandleGotSaveData, so a failed or timed-out load
        // leaves synced saves and the automatic save blocked until a later load succeeds.
        sync = false;
        saveLog = "LoadFile :" + saveFileName;
        EventHandler.ExecuteEvent<string>("OnSaveDataStateUpdate", saveLog);
        Log(saveLog);
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        savedGameClient.OpenWithAutomaticConflictResolution(saveFileName,
            DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseLongestPlaytime,
            (SavedGameRequestStatus status, ISavedGameMetadata game) =>
            {
                if (from == nowTask)
                {
                    saveLog = "LoadFileCallback :" + status;
                    EventHandler.ExecuteEvent<string>("OnSaveDataStateUpdate", saveLog);
                    Log(saveLog);
                    if (status == SavedGameRequestStatus.Success)
                    {
                        // Reading is a second asynchronous step; its result is checked against
                        // nowTask again in OnReadFileFinishCallback.
                        savedGameClient.ReadBinaryData(game,
                            (readStatus, data) =>
                            {
                                OnReadFileFinishCallback(from, readStatus, data);
                            }
                            );
                    }
                    else
                    {
                        nowDataHandleTaskState = DataHandleTaskState.Fail;
                    }
                }
            });
    }

    /// <summary>
    /// Save text is one key and value per line, separated by a tab: "coins\t50\nlevel\t3" gives
    /// {coins: 50, level: 3}. Lines with fewer than two fields are skipped, fields past the second
    /// are ignored, and a repeated key makes Add throw before OnSaveLoaded is raised.
    /// </summary>
    private void HandleGotSaveData(string dataStr)
    {
        Dictionary<string, string> results = new Dictionary<string, string>();
        string[] strArray = dataStr.Split('\n');
        foreach (string str in strArray)
        {
            Log("OnSavedGameDataReadSuccess:" + str);
            string[] subValues = str.Split('\t');
            if (subValues.Length < 2)
                continue;
            results.Add(subValues[0], subValues[1]);
        }
        EventHandler.ExecuteEvent<Dictionary<string, string>>("OnSaveLoaded", results);
        saveLog = "LoadSaveDataFinish";
        EventHandler.ExecuteEvent<string>("OnSaveDataStateUpdate", saveLog);
        // Set only after listeners have the data, which is what lets synced saves go ahead.
        sync = true;
    }

    void OnReadFileFinishCallback(DataHandleTask from, SavedGameRequestStatus status, byte[] data)
    {
        if (from == nowTask)
        {
            saveLog = "OnReadFileFinishCallback:" + status;
            EventHandler.ExecuteEvent<string>("OnSaveDataStateUpdate", saveLog);
            Log(saveLog);
            if (status == SavedGameRequestStatus.Success)
            {
                // The bytes are read as UTF-8, matching the encoding used when saving.
                string dataString = Encoding.UTF8.GetString(data);
                HandleGotSaveData(dataString);
                nowDataHandleTaskState = DataHandleTaskState.Success;
            }
            else
            {
                nowDataHandleTaskState = DataHandleTaskState.Fail;
            }
        }
    }

    /// <summary>
    /// 呼叫檢查是否登入並顯示排行榜
    /// </summary>
    void TryShowLeaderboardUI()
    {
        //----  push count game center  -----
        string eventString = PushEventButton.PushEventType.Rank.ToString();
        // Counts the leaderboard button press as a push event before any login check.
        Dictionary<string, string> eventProperty = new Dictionary<string, string>();
        eventProperty.Add("u", Facade.Instance.GetUserInfo);
        eventProperty.Add("p", "203");
        PushEventButton.PushEvent(eventString, eventProperty);

        // With no connection this only starts a login and the leaderboard is not shown afterwards;
        // while Connecting nothing happens.
        if (connectState == ConnectState.None)
        {
            Login();
        }
        //登入成功後，才呼叫「顯示排行榜畫面」
        else if (connectState == ConnectState.Login)
        {
            if (Facade.LogEnabled)
                Log("ShowLeaderboardUI");

            Social.ShowLeaderboardUI();
        }
    }

    void LoadCrownRank()
    {
        // Same key that PostCrown2Rank's scores go to, since stage name crown becomes
        // leaderboard_crown.
        string groupName = "leaderboard_crown";
        string id = string.Empty;

        if (!stageBoard.TryGetValue(groupName, out id))
        {
            Log("not find stageboardid :" + groupName);
            return;
        }
        Debug.Log("ZENMETROGameCenter Load Scores");
        // Fetches the top 5 public all-time scores, then the profiles of those users; results are
        // only logged.
        PlayGamesPlatform.Instance.LoadScores(
            id,
            LeaderboardStart.TopScores,
            5,
            LeaderboardCollection.Public,
            LeaderboardTimeSpan.AllTime, (data) =>
            {
                Debug.Log("PlayGamesPlatform Got " + data.Scores.Length + " scores");
                string debugStr = "PlayGamesPlatform Leaderboard:\n";
                List<string> userIDs = new List<string>();

                foreach (var score in data.Scores)
                {
                    userIDs.Add(score.userID);
                    debugStr += "\t" + score.userID + " " + score.formattedValue + " " + score.date + "\n";
                }
                Debug.Log(debugStr);

                PlayGamesPlatform.Instance.LoadUsers(userIDs.ToArray(), (userProfileArray) =>
                {
                    Debug.Log("Got User Name");
                    foreach (var userProfile in userProfileArray)
                    {
                        Debug.Log(userProfile.userName);
                    }
                });
            });
        Debug.Log("ZENMETROGameCenter Load Scores2");
        // Second fetch of the same board through the generic Social API, also only logged.
        Social.LoadScores(id, (scores) =>
        {
            if (scores.Length > 0)
            {
                Debug.Log("Got " + scores.Length + " scores");
                string debugStr = "Leaderboard:\n";
                foreach (IScore score in scores)
                {
                    debugStr += "\t" + score.userID + " " + score.formattedValue + " " + score.date + "\n";
                }
                Debug.Log(debugStr);
            }
            else
            {
                Debug.Log("No scores loaded");
            }
        });
    }

    /// <summary>
    /// 呼叫檢查是否登入並顯示排行榜
    /// </summary>
    void TryShowStageLeaderboardUI(int stageID, string stageName)
    {
        if (connectState == ConnectState.None)
        {
            Login();
        }
        //登入成功後，才呼叫「顯示排行榜畫面」
        else if (connectState == ConnectState.Login)
        {
            if (Facade.LogEnabled)
                Log("ShowLeaderboardUI");

            // Resource key from the stage name: lower-case, spaces and parentheses to underscores,
            // apostrophes removed, so "Red Sea's Edge (Night)" becomes
            // leaderboard_red_seas_edge__night_.
            string groupName = "leaderboard_" + stageName.ToLower().Replace(' ', '_').Replace("'", string.Empty).Replace('(', '_').Replace(')', '_');
            // stageName is reused to receive the leaderboard ID.
            if (!stageBoard.TryGetValue(groupName, out stageName))
            {
                Log("not find stageboardid :" + groupName);
                return;
            }
            PlayGamesPlatform.Instance.ShowLeaderboardUI(stageName);
        }
    }

    void Login()
    {
        // Without network the state is left unchanged, so a later call can try again.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Log("Login NotReachable");
            return;
        }

        Log("Login");

        // Set before Authenticate so other callers see Connecting and do not start a second login.
        connectState = ConnectState.Connecting;
        try
        {
            Social.localUser.Authenticate(LoginCallback);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
    }

    private void LoginCallback(bool success)
    {
        Log("login success:" + success);
        // A failed login returns to None, so the next save, load or leaderboard request retries
        // it.
        connectState = success ? ConnectState.Login : ConnectState.None;
        if (success)
        {
            // Every successful login queues a load, which is what first sets sync.
            dataHandleTaskList.Add(new DataHandleTask { finish = null, paramArray = null, type = DataHandleTaskType.Load });
        }

        // Each callback starts its own coroutine, whatever the result.
        StartCoroutine(TaskCreateShortCut());
    }

    /// <summary>
    /// Polls once per frame until Facade is initialized and playing, then creates the shortcut once
    /// and ends.
    /// </summary>
    IEnumerator TaskCreateShortCut()
    {
        while (true)
        {
            yield return null;
            if (Facade.Instance.inited && Facade.Instance.gameState == Facade.GameState.Play)
            {
                Facade.Instance.CreateShortCut();
                break;
            }
        }
        Debug.Log("TaskCreateShortCut Finished");
    }

    void Update()
    {
        // The queue and the automatic save pause outside the Play state; timeouts are not checked
        // then, but Time.time keeps counting, so a running task older than 10 seconds fails on the
        // first Play frame.
        if (Facade.Instance.gameState != Facade.GameState.Play)
            return;

        if (nowDataHandleTaskState == DataHandleTaskState.None)
        {
            if (dataHandleTaskList.Count > 0)
            {
                RunDataHandleTask(dataHandleTaskList[0]);
            }
        }
        else if (nowDataHandleTaskState == DataHandleTaskState.Fail || nowDataHandleTaskState == DataHandleTaskState.Success)
        {
            Log("TaskFinish nowDataHandleTaskState：" + nowDataHandleTaskState);
            // The finish action gets true only for Success; a timed-out task reports false.
            if (dataHandleTaskList[0].finish != null)
            {
                dataHandleTaskList[0].finish(nowDataHandleTaskState == DataHandleTaskState.Success);
            }
            dataHandleTaskList.RemoveAt(0);
            // The next task starts in the same frame instead of passing through None.
            if (dataHandleTaskList.Count > 0)
            {
                RunDataHandleTask(dataHandleTaskList[0]);
            }
            else
            {
                nowDataHandleTaskState = DataHandleTaskState.None;
            }
            // Every finished task, loads included, moves the next automatic save 120 seconds
            // later.
            saveTime = Time.time + 120;
        }
        else if (dataHandleTaskList.Count > 0 && Time.time - dataHandleTaskList[0].startTime > 10)
        {
            // Timeout: 10 seconds after start the task fails, and clearing nowTask makes its late
            // callbacks ignore themselves.
            nowDataHandleTaskState = DataHandleTaskState.Fail;
            nowTask = null;
        }

        // The automatic save uploads the player data and waits for sync; for example a task
        // finished at 30 s schedules this after 150 s.
        if (nowDataHandleTaskState == DataHandleTaskState.None && Time.time > saveTime && sync)
        {
            dataHandleTaskList.Add(new DataHandleTask
            {
                type = DataHandleTaskType.Save,
                finish = null,
                paramArray = new object[] { Facade.Instance.playerData.GenerateUpload(), true }
            });
        }
    }

    /// <summary>
    /// Stores the start time used by the timeout and marks the state Runing before dispatch, since
    /// SaveFile and LoadFile may set Fail synchronously.
    /// </summary>
    void RunDataHandleTask(DataHandleTask task)
    {
        Log("StartTask:" + task.type);
        nowTask = task;
        task.startTime = Time.time;
        nowDataHandleTaskState = DataHandleTaskState.Runing;
        switch (task.type)
        {
            case DataHandleTaskType.Load:
                LoadFile(task);
                break;
            case DataHandleTaskType.Save:
                // A Save task's paramArray must hold the data string and the waitSync flag, in
                // that order.
                SaveFile((string)(task.paramArray[0]), (bool)task.paramArray[1], task);
                break;
        }
    }

    void Log(string msg)
    {
        Debug.Log("[ZENMETROGameCenter] " + msg);
    }

    /// <summary>
    /// One queued request; finish may be null, as for the login and automatic tasks.
    /// </summary>
    public class DataHandleTask
    {
        public DataHandleTaskType type;
        public System.Action<bool> finish;
        public float startTime;
        public object[] paramArray;
    }

    /// <summary>
    /// Apart from Init, requests start a sign-in only from None.
    /// </summary>
    public enum ConnectState
    {
        None,
        Connecting,
        Login
    }

    enum DataHandleTaskState
    {
        Runing,
        Success,
        Fail,
        None
    }

    public enum DataHandleTaskType
    {
        Load,
        Save
    }

    public enum FileState
    {
        Opening,
        Close,
        Opened
    }

    /// <summary>
    /// Rebuilds stageBoard from XML string elements, each name attribute the key and its text the
    /// ID, as in &lt;string name="leaderboard_crown"&gt;ID&lt;/string&gt;; a repeated name makes
    /// Add throw.
    /// </summary>
    void LoadLeaderboardID(string xml, StageConfig stageConfig)
    {
        if (Facade.LogEnabled)
            Log("Call LoadLeaderboardID");
        XmlDocument xmlDoc = new XmlDocument();
        // A null resolver stops the document from fetching external resources such as DTDs.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(xml);
        XmlNodeList strings = xmlDoc.GetElementsByTagName("string");
        // Replaced, not merged, so IDs from an earlier call are dropped.
        stageBoard = new Dictionary<string, string>();

        for (int i = 0; i != strings.Count; i++)
        {
            XmlElement element = strings.Item(i) as XmlElement;
            stageBoard.Add(element.GetAttribute("name"), element.InnerText);
            if (Facade.LogEnabled)
            {
                Log("Name : " + element.GetAttribute("name"));
                Log("ID:" + element.InnerText);
            }
        }
    }

    void PostStageScore2Leaderboard(int stageID, string stageName, int score)
    {
        if (Facade.LogEnabled)
            Log("PostStageScore2Leaderboard :" + stageName + "   score:" + score);

        try
        {
            // Scores are only sent while signed in; nothing is queued for later.
            if (Social.localUser.authenticated)
            {
                Log("ReportScore");

                //groupName底線替代空白
                string groupName = "leaderboard_" + stageName.ToLower()
                                                              .Replace(' ', '_')
                                                              .Replace("'", string.Empty)
                                                              .Replace('(', '_')
                                                              .Replace(')', '_');

                // stageName now holds the leaderboard ID, which the callback's log prints.
                if (!stageBoard.TryGetValue(groupName, out stageName))
                {
                    if (Facade.LogEnabled)
                        Log("not find stageboardid :" + groupName);
                    return;
                }

                Social.ReportScore(score, stageName,
                    (bool success) =>
                    {
                        if (Facade.LogEnabled)
                            Log("PostStageScore2Leaderboard " + stageName + (success ? " Success" : " Fail"));
                    });
            }
            else
            {
                if (Facade.LogEnabled)
                    Log("PostStageScore2Leaderboard failed");
            }
        }
        catch (System.Exception e)
        {
            // Exceptions thrown here are logged as warnings instead of reaching the event caller.
            Debug.LogWarning(e);
        }
    }
}
