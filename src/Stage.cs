/*
 * Serializable level data: unlock rules, crown and diamond counts, preview window, loading state
 * and display flags. Each instance listens for progress events and copies the crown count when the
 * event's id matches its own.
 */
using UnityEngine;
using UnityEngine.UI;

//关卡基础数据
[System.Serializable]
public class Stage
{
    public bool unlocked = false;
    public int lv;
    

    public const int crownMaxNum = 3;//最大皇冠收集数量
    public string sceneData = string.Empty;//存贮关卡信息
    public string stageName;
    public string author;
    public string clipName;
    public int gotCrownNum=0;//当前收集数量

    public int diamondMaxNum;
    public float StartListenTime;//关卡试听开始时间
    public float EndListenTime;//试听结束时间
    public UnlockType unlockType = UnlockType.Crown;//开启方式

    [Header(" Unlock By Crown")]
    public int unlockCrownNum;//开启需要的皇冠数
    [Header(" Unlcok By Buy")]
    public int unlockDiamondNum;//开启需要的钻石数

    public bool isLoading = false;//是否正在加载
    public float loadingProgress = 0.00f;//加载进度
    public bool collect = false;//已经收藏
    public string Serialnumber;//序列号读取使用

    public enum UnlockType { Crown, Buy, Free,VIP,AD }
    public int id;//index
    public int StartColor = 0;
    public bool recommend = false;//当前关卡是否为推荐关卡
    public Sprite stageimage = null;//关卡图片
    public bool stageButtonUIInited = false;//默认没有初始化过
    public Stage()
    {
        // The listener is registered in the constructor, so every Stage created adds one. It reads
        // id when the event fires, so an id set after construction still matches, and it ignores
        // the progress and cup values.
        EventHandler.RegisterEvent<int, int, int, int>("UpdateProgressAndCrownAndCup", (_id, _progress, _crown, _cup) => {
            if (_id == id)
            {
                gotCrownNum = _crown;
            }
        });
    }
}
