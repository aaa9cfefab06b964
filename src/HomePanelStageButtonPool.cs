/*
 * Builds a virtualized vertical list of stage buttons inside a scroll content node, so only
 * buttons near the visible area hold a UI object. Init wraps every configured stage in a
 * StageElement and puts a daily hot stage in front of them, with its own directly instantiated
 * button. It then walks the list once to give each element a top and bottom y and to gather runs
 * of crown-unlocked stages into group ranges, and it sizes the content node. After that it fills
 * static pools per button kind and runs OnScrollRectValueChange, which on each scroll takes pooled
 * buttons for elements entering the view and recycles those beyond a margin; group backgrounds are
 * handled the same way. The Reset and Unlock methods move an element's button between pools when
 * its lock state changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HomePanelStageButtonPool : MonoBehaviour
{
    [SerializeField]
    private RectTransform viewRectNode;
    [SerializeField]
    private RectTransform contentNode;

    /// <summary>
    /// After Init, index 0 holds the hot stage; the scroll pass starts at index 1 and so never
    /// recycles or reallocates it.
    /// </summary>
    List<StageElement> stageElementList;

    private StageConfig stageConfig;

    /// <summary>
    /// Holds the config count at first and is then reset to the full list count, hot stage
    /// included, which bounds the scroll loop.
    /// </summary>
    private int stageCount;

    /// <summary>
    /// Distance from an element's top to its buttom; stage tops are 270 apart, so neighbouring
    /// ranges overlap by 4 units.
    /// </summary>
    public static float stageButtonHeight = 274;
    
    /// <summary>
    /// One entry per run of consecutive crown-unlocked stages that share the same unlockCrownNum.
    /// </summary>
    public List<GroupScrollElement> groupElementList;

    private int groupCount;

    /// <summary>
    /// Stays false until Init finishes; OnScrollRectValueChange returns at once while it is false.
    /// </summary>
    public bool inited = false;

    #region 对象池
    /// <summary>
    /// Static, so every instance shares them and each Init call replaces them.
    /// </summary>
    public static PureObjectPool<StageButtonUnlockByCrownUI> unlockByCrownUIPool;
    public static PureObjectPool<StageButtonUnlockByDiamondUI> unlockByDiamondUIPool;
    public static PureObjectPool<StageButtonUnlockedUI> unlockedUIPool;
    public static PureObjectPool<StageGroupUI> groupPool;
    public static PureObjectPool<StageButtonUnlockByVIPUI> unlockedByVIPPool;
    public static PureObjectPool<StageButtonUnlockedUI> unlockedVIPUIPool;
    public static PureObjectPool<StageButtonUnlockByAD> unlockedByADPool;
    #endregion

    /// <summary>
    /// Order matters: stage elements and layout are computed first, pools are created next, and
    /// only then is the first visibility pass run, because that pass takes buttons from the pools.
    /// </summary>
    public void Init(StageConfig stageConfig)
    {
        //初始化stageButton的静态成员
        StageButtonUI.InitStaticMember();

        //初始化stageElementList
        stageElementList = new List<StageElement>();
        stageCount = stageConfig.stageList.Count;
        for (int i = 0; i != stageCount; ++i)
        {
            stageElementList.Add(new StageElement(stageConfig.stageList[i]));
        }
        this.stageConfig = stageConfig;

        // Vertical step between consecutive button tops.
        float stageDistance = 270;
        bool hasDiamondStage = true;

        int stageOfTriggerAD = 5;

        // With hasDiamondStage true, the layout cursor starts at y -800.
        Vector2 acPos = new Vector2(0, hasDiamondStage ? -800 : -1006);

        int lastGroupId = -1;
        Vector3 stagePosByGroup = Vector3.zero;

        int newstageid = 0;


        // dailyHotStage is indexed by DayOfWeek, where Sunday is 0 and Saturday is 6. An entry
        // that does not parse falls back to stage id 43.
        if (!int.TryParse(stageConfig.dailyHotStage[(int)System.DateTime.Now.DayOfWeek], out newstageid))
        {
            newstageid = 43;
        }
        StageElement hotStage = new StageElement(stageConfig[newstageid]);

        // Inserted first so the layout loop places the hot stage before all regular stages.
        stageElementList.Insert(0, hotStage);

        StageButtonUI sb = null;
        // Unlocked or Free hot stages get the unlocked hot prefab; otherwise the prefab follows
        // the unlock type. For VIP the rec flag is set here, and later methods check rec to
        // replace a button by instantiating and destroying it rather than going through a pool.
        if (!hotStage.unlocked && hotStage.unlockType != Stage.UnlockType.Free)
        {
            switch (hotStage.unlockType)
            {
                case Stage.UnlockType.Buy:
                    sb = Instantiate(Facade.Instance.ResourcesLoad<StageButtonUnlockByDiamondUI>("pfb_StageButtonUnlcokByDiamondHot"), contentNode);
                    break;
                case Stage.UnlockType.Crown:
                    sb = Instantiate(Facade.Instance.ResourcesLoad<StageButtonUnlockByCrownUIHot>("pfb_StageButtonUnlockByCrownHot"), contentNode);
                    break;
                case Stage.UnlockType.AD:
                    sb = Instantiate(Facade.Instance.ResourcesLoad<StageButtonUnlockByAD>("pfb_StageButtonUnlcokByADHot"), contentNode);
                    break;
                case Stage.UnlockType.VIP:
                    sb = Instantiate(Facade.Instance.ResourcesLoad<StageButtonUnlockByVIPUI>("pfb_StageButtonUnlcokByVIP"), contentNode);
                    sb.rec = true;
                    break;
                default:
                    break;
            }
        }
        else
        {
            sb = Instantiate(Facade.Instance.ResourcesLoad<StageButtonUnlockedUI>("pfb_StageButtonUnlockedHot"), contentNode);
        }
        sb.OnSpawn();
        sb.InitUI(hotStage, contentNode, acPos, "201");
        // The hot button sits at y -800, so the cursor moves on to -1070.
        acPos.y -= stageDistance;



        Transform freeDiamond = Instantiate(Facade.Instance.ResourcesLoad<Transform>("pfb_RewardFreeDiamonds"), contentNode);
        // With the values above: -900 - 270*4 - 270 = -2250.
        freeDiamond.localPosition = new Vector3(512, hasDiamondStage ? -900-stageDistance*(stageOfTriggerAD-1)-stageDistance : -919.87f, 0);

        // Positioned only after the layout loop, at the final cursor.
        GameObject tryMoreSongs = Instantiate(Facade.Instance.ResourcesLoad<GameObject>("MoreSongs") ,contentNode);

        //调整群组offset和群组StageButton元素的位置
        Vector3 groupOffset = Vector3.zero;
        List<GroupScrollElement> tempGroupList = new List<GroupScrollElement>();
        GroupScrollElement tempGroup = new GroupScrollElement();
        int stageCounter = 1;
        // In one pass this sets each element's top and buttom, records group ranges, and advances
        // acPos, the running y below everything placed so far. While inside a group, acPos stays
        // put and positions grow through stagePosByGroup; the whole group height is added to acPos
        // when the group closes.
        foreach (var stage in stageElementList)
        {
            // An element already inited with a rec button takes no layout slot and does not
            // advance stageCounter.
            if (stage.inited && stage.stageButtonUI.rec)
            {
                continue;
            }
            // A lastGroupId of -1 means the previous element was not part of a crown group.
            if (lastGroupId == -1)
            {
                // Starts a group at the cursor, shifted 10 to the left, and places its first stage
                // 55 below the group top. Example: cursor -1070 gives group top -1070, stage top
                // -1125, buttom -1399, and the inner offset becomes -325.
                if (stage.unlockType == Stage.UnlockType.Crown)
                {
                    lastGroupId = stageConfig[stage.id].unlockCrownNum;
                    groupOffset = acPos - new Vector2(10, 0);
                    tempGroup = new GroupScrollElement();
                    tempGroup.top = groupOffset.y;
                    tempGroup.id = lastGroupId;
                    stagePosByGroup = new Vector3(10 , -55);

                    stage.top = groupOffset.y+ stagePosByGroup.y;
                    stage.buttom = stage.top - stageButtonHeight;

                    stagePosByGroup.y -= stageDistance;
                }
                else
                {
                    // A stage outside any group takes the cursor position directly.
                    stage.top = acPos.y;
                    stage.buttom = stage.top - stageButtonHeight;

                    acPos.y -= stageDistance;
                }
            }
            else
            {
                if (stage.unlockType == Stage.UnlockType.Crown)
                {
                    //同一组
                    if (stageConfig[stage.id].unlockCrownNum == lastGroupId)
                    {
                        stage.top = groupOffset.y + stagePosByGroup.y;
                        stage.buttom = stage.top - stageButtonHeight;

                        stagePosByGroup.y -= stageDistance;
                    }
                    else//不同组
                    {
                        // The group ends one stageDistance below its last stage's top.
                        tempGroup.buttom = groupOffset.y + stagePosByGroup.y; //加上前一组群组的位移
                        tempGroupList.Add(tempGroup);
                        lastGroupId = stageConfig[stage.id].unlockCrownNum;

                        // stagePosByGroup.y is negative, so this moves the cursor down by the
                        // group's inner height. Two stages: -55 - 540 = -595, so the cursor drops
                        // 595.
                        acPos.y -= -stagePosByGroup.y;

                        groupOffset = acPos;

                        tempGroup = new GroupScrollElement();
                        tempGroup.top = groupOffset.y;
                        tempGroup.id = lastGroupId;
                        stagePosByGroup = new Vector3(0, -55);

                        stage.top = (groupOffset + stagePosByGroup).y;
                        stage.buttom = stage.top - stageButtonHeight;

                        stagePosByGroup.y -= stageDistance;
                    }

                }
                else
                {
                    //结算群组高度
                    float calculateOffset = (groupOffset.y + stagePosByGroup.y);
                    tempGroup.buttom = calculateOffset;
                    tempGroupList.Add(tempGroup);

                    lastGroupId = -1;

                    acPos.y -= -stagePosByGroup.y;

                    stage.top = acPos.y;
                    stage.buttom = stage.top - stageButtonHeight;
                    acPos.y -= stageDistance;
                }
            }

     

            // stageCounter starts at 1, so the extra 193.8 gap is added once, after the fourth
            // laid-out element. If that element is inside a group, the gap shows only after the
            // group closes.
            ++stageCounter;

            if (hasDiamondStage && stageCounter == stageOfTriggerAD)
                acPos.y -= 193.8f;
            
        }

        // A group still open at the end of the list is closed here, with 48 extra units below it.
        if (lastGroupId != -1)
        {
            float calculateOffset = (groupOffset.y + stagePosByGroup.y);
            tempGroup.buttom = calculateOffset;
            tempGroupList.Add(tempGroup);

            acPos.y -= -stagePosByGroup.y;

            acPos.y -= 48;
        }

        tryMoreSongs.transform.localPosition = new Vector3(512, acPos.y, 0);

        // Content height equals the depth of the cursor plus 480, so the scroll range covers the
        // whole layout.
        contentNode.sizeDelta = new Vector2(contentNode.sizeDelta.x, -acPos.y+480);

        stageCount = stageElementList.Count;

        inited = true;

        groupElementList = tempGroupList;
        groupCount = tempGroupList.Count;

        #region 对象池初始化
        //按金冠解锁
        var unlockByCrownPfb = Facade.Instance.ResourcesLoad<StageButtonUnlockByCrownUI>("pfb_StageButtonUnlockByCrown");
        // Every pool below follows one pattern. The create callback instantiates under
        // contentNode, parks the object at x 2000 and calls OnSpawn; the recycle callback calls
        // OnRecyle and parks it again. Spawn2Cache(3) asks each pool to create three ahead of
        // time.
        unlockByCrownUIPool = new PureObjectPool<StageButtonUnlockByCrownUI>(
            (pool) => {
                StageButtonUnlockByCrownUI newOne = Instantiate(unlockByCrownPfb, contentNode);
                newOne.transform.localPosition = new Vector3(2000, 0);
                newOne.OnSpawn();
                return newOne;
            },
            (pool, obj) => {
                obj.OnRecyle();
                obj.transform.localPosition = new Vector3(2000, 0);
            });
        unlockByCrownUIPool.Spawn2Cache(3);


        //钻石解锁
        var unlockByDiamondPfb = Facade.Instance.ResourcesLoad<StageButtonUnlockByDiamondUI>("pfb_StageButtonUnlcokByDiamond");
        unlockByDiamondUIPool = new PureObjectPool<StageButtonUnlockByDiamondUI>(
            (pool) => {
                StageButtonUnlockByDiamondUI newOne = Instantiate(unlockByDiamondPfb, contentNode);
                newOne.transform.localPosition = new Vector3(2000, 0);
                newOne.OnSpawn();
                return newOne;
            },
            (pool, obj) => {
                obj.OnRecyle();
                obj.transform.localPosition = new Vector3(2000, 0);
            });
        unlockByDiamondUIPool.Spawn2Cache(3);

        //解锁之后
        var unlockedUIPfb = Facade.Instance.ResourcesLoad<StageButtonUnlockedUI>("pfb_StageButtonUnlocked");
        unlockedUIPool = new PureObjectPool<StageButtonUnlockedUI>(
            (pool) => {
                StageButtonUnlockedUI newOne = Instantiate(unlockedUIPfb, contentNode);
                newOne.transform.localPosition = new Vector3(2000, 0);
                newOne.OnSpawn();
                return newOne;
            },
            (pool, obj) => {
                obj.OnRecyle();
                obj.transform.localPosition = new Vector3(2000, 0);
            });
        unlockedUIPool.Spawn2Cache(3);

        //VIP解锁
        var unlockedByVIPPfb = Facade.Instance.ResourcesLoad<StageButtonUnlockByVIPUI>("pfb_StageButtonUnlcokByVIP");
        unlockedByVIPPool = new PureObjectPool<StageButtonUnlockByVIPUI>(
            (pool) => {
                StageButtonUnlockByVIPUI newOne = Instantiate(unlockedByVIPPfb, contentNode);
                newOne.transform.localPosition = new Vector3(2000, 0);
                newOne.OnSpawn();
                return newOne;
            },
            (pool, obj) => {
                obj.OnRecyle();
                obj.transform.localPosition = new Vector3(2000, 0);
            });
        unlockedByVIPPool.Spawn2Cache(3);

        //解锁之后
        var unlockedVIPUIPfb = Facade.Instance.ResourcesLoad<StageButtonUnlockedUI>("pfb_StageButtonUnlockedVIP");
        unlockedVIPUIPool = new PureObjectPool<StageButtonUnlockedUI>(
            (pool) => {
                StageButtonUnlockedUI newOne = Instantiate(unlockedVIPUIPfb, contentNode);
                newOne.transform.localPosition = new Vector3(2000, 0);
                newOne.OnSpawn();
                return newOne;
            },
            (pool, obj) => {
                obj.OnRecyle();
                obj.transform.localPosition = new Vector3(2000, 0);
            });
        unlockedVIPUIPool.Spawn2Cache(3);

        //AD解锁
        var unlockedByADPfb = Facade.Instance.ResourcesLoad<StageButtonUnlockByAD>("pfb_StageButtonUnlcokByAD");
        unlockedByADPool = new PureObjectPool<StageButtonUnlockByAD>(
            (pool) => {
                StageButtonUnlockByAD newOne = Instantiate(unlockedByADPfb, contentNode);
                newOne.transform.localPosition = new Vector3(2000, 0);
                newOne.OnSpawn();
                return newOne;
            },
            (pool, obj) => {
                obj.OnRecyle();
                obj.transform.localPosition = new Vector3(2000, 0);
            });
        unlockedByADPool.Spawn2Cache(3);

        //群组UI
        var groupPfb = Facade.Instance.ResourcesLoad<StageGroupUI>("pfb_NewStageGroupUI");
        // SetAsFirstSibling puts group backgrounds before the stage buttons in the hierarchy, so
        // Unity UI draws them underneath. The recycle callback here does not move the object.
        groupPool = new PureObjectPool<StageGroupUI>(
            (pool) =>
            {
                StageGroupUI newOne = Instantiate(groupPfb, contentNode);
                newOne.transform.localPosition = new Vector3(2000, 0);
                newOne.transform.SetAsFirstSibling();
                newOne.OnSpawn();
                return newOne;
            },
            (pool, obj) =>
            {
                obj.OnRecyle();
            });
        groupPool.Spawn2Cache(3);

        #endregion



        // First pass fills the initial view; it uses the current contentNode position.
        OnScrollRectValueChange(Vector2.zero);
    }

    /// <summary>
    /// Runs the visibility pass one frame later, since yield return null resumes on the next frame,
    /// after layout or position changes made this frame have been applied.
    /// </summary>
    public void DelayCallOnScrollRectValueChange()
    {
        StartCoroutine(TaskDelayCallOnScrollRectValueChange());
    }

    IEnumerator TaskDelayCallOnScrollRectValueChange()
    {
        yield return null;
        OnScrollRectValueChange(Vector2.zero);
    }


    /// <summary>
    /// The argument is ignored; visibility comes from contentNode's local y plus each element's
    /// stored range, compared against the viewport rect.
    /// </summary>
    public void OnScrollRectValueChange(Vector2 v2)
    {
        if (!inited)
        {
            return;
        }

        float offset = contentNode.localPosition.y;
        float viewTop = viewRectNode.rect.yMax;
        float viewButtom = viewRectNode.rect.yMin;

        // Hysteresis: a button is created as soon as its range overlaps the view, but it is
        // recycled only once it is more than 300 units beyond the view. Small scroll jitter
        // therefore does not churn the pools.
        float REC = 300;

        //stage创建与删除
        for (int i = 1; i != stageCount; ++i)
        {
            StageElement curStage = stageElementList[i];
            // True when the element lies entirely below or entirely above the viewport.
            if (curStage.top + offset < viewButtom || curStage.buttom + offset > viewTop)
            {
                if (curStage.inited)
                {
                    if (curStage.top + offset < viewButtom - REC || curStage.buttom + offset > viewTop + REC)
                    {
                        // The pool picked here must match the one the allocation branch below used
                        // for the same unlocked state and unlock type, or the object goes back to
                        // the wrong pool.
                        curStage.inited = false;
                        if (curStage.unlocked)
                        {
                            if (curStage.unlockType == Stage.UnlockType.VIP)
                            {
                                unlockedVIPUIPool.Recycle(curStage.stageButtonUI as StageButtonUnlockedUI);
                            }
                            else
                                unlockedUIPool.Recycle(curStage.stageButtonUI as StageButtonUnlockedUI);
                        }
                        else if (curStage.unlockType == Stage.UnlockType.VIP)
                        {
                            unlockedByVIPPool.Recycle(curStage.stageButtonUI as StageButtonUnlockByVIPUI);
                        }
                        else if (curStage.unlockType == Stage.UnlockType.Crown)
                        {
                            unlockByCrownUIPool.Recycle(curStage.stageButtonUI as StageButtonUnlockByCrownUI);
                        }
                        else if (curStage.unlockType == Stage.UnlockType.Buy)
                        {
                            unlockByDiamondUIPool.Recycle(curStage.stageButtonUI as StageButtonUnlockByDiamondUI);
                        }else if(curStage.unlockType == Stage.UnlockType.AD)
                        {
                            unlockedByADPool.Recycle(curStage.stageButtonUI as StageButtonUnlockByAD);
                        }
                    }
                }
            }
            else if (!curStage.inited)
            {


                StageButtonUI stageButtonUI = null;
                if (curStage.unlocked)
                {
                    if (curStage.unlockType == Stage.UnlockType.VIP)
                    {
                        stageButtonUI = unlockedVIPUIPool.Allocate();
                    }
                    else
                    {
                        stageButtonUI = unlockedUIPool.Allocate();
                    }
                }
                else if (curStage.unlockType == Stage.UnlockType.VIP)
                {
                    stageButtonUI = unlockedByVIPPool.Allocate();
                }
                else if (curStage.unlockType == Stage.UnlockType.Buy)
                {
                    stageButtonUI = unlockByDiamondUIPool.Allocate();
                }
                else if (curStage.unlockType == Stage.UnlockType.Crown)
                {
                    stageButtonUI = unlockByCrownUIPool.Allocate();
                }else if(curStage.unlockType == Stage.UnlockType.AD)
                {
                    stageButtonUI = unlockedByADPool.Allocate();
                }

                // The button goes to x 0 at the element's stored top; InitUI receives the element
                // so the button can bind to it.
                stageButtonUI.InitUI(curStage, contentNode, new Vector2(0, curStage.top), "201");
            }
        }

        //group也要增删
        for (int i = 0; i != groupCount; ++i)
        {
            var curGroup = groupElementList[i];
            // Groups have no margin: their background is recycled as soon as the range leaves the
            // view.
            if (curGroup.top + offset < viewButtom || curGroup.buttom + offset > viewTop)
            {
                if (curGroup.inited)
                {
                    curGroup.inited = false;

                    groupPool.Recycle(curGroup.ui);
                }
            }
            else if (!curGroup.inited)
            {
                // If the group's last UI still points at this element, it is marked live again
                // without taking a new one from the pool.
                if (curGroup.ui != null && curGroup.ui.element == curGroup)
                {
                    curGroup.inited = true;
                    curGroup.ui.inited = true;
                }
                else
                {
                    StageGroupUI groupUI = null;
                    // Keeps allocating until it gets an instance not still marked inited.
                    do
                    {
                        groupUI = groupPool.Allocate();
                    } while (groupUI.inited);
                    groupUI.Init(curGroup);
                }
            }
        }


    }

    /// <summary>
    /// Swaps a visible element showing an unlocked button back to the diamond-lock button. The loop
    /// does not break, so every element with this id is handled, including the hot stage if it
    /// shares the id.
    /// </summary>
    public void ResetDiamondStage(int id)
    {
        foreach (StageElement state in stageElementList)
        {
            if (state.inited && state.id == id )
            {
                if (state.stageButtonUI is StageButtonUnlockedUI)
                {
                    if (!state.stageButtonUI.rec)
                    {
                        // Parked before recycling because the pool's recycle callback would
                        // otherwise leave it visible at its old place until OnRecyle ran.
                        state.stageButtonUI.transform.localPosition = new Vector3(2000, 0);
                        unlockedUIPool.Recycle(state.stageButtonUI as StageButtonUnlockedUI);
                        unlockByDiamondUIPool.Allocate().InitUI(state, contentNode, new Vector2(0, state.top), "201");
                    }
                    else
                    {
                        // A rec button is outside the pools, so a new hot diamond button is
                        // created at the old button's position and bound to the same element
                        // before the old one is destroyed.
                        var obj = state.stageButtonUI;
                        state.stageButtonUI = Instantiate(Facade.Instance.ResourcesLoad<StageButtonUnlockByDiamondUI>("pfb_StageButtonUnlcokByDiamondHot"), contentNode);
                        state.stageButtonUI.OnSpawn();
                        state.stageButtonUI.InitUI(obj.myStageElement, contentNode, obj.transform.localPosition, "201");
                        Destroy(obj.gameObject);

                    }
                }
            }
        }
    }

    /// <summary>
    /// Only the first matching VIP element is considered; the loop stops there whether or not a
    /// swap happened.
    /// </summary>
    public void ResetVIPStage(int id)
    {
        foreach (StageElement state in stageElementList)
        {
            if (state.id == id && state.inited && state.unlockType == Stage.UnlockType.VIP) {
                if (state.stageButtonUI is StageButtonUnlockedUI)
                {
                    state.stageButtonUI.transform.localPosition = new Vector3(2000, 0);
                    unlockedVIPUIPool.Recycle(state.stageButtonUI as StageButtonUnlockedUI);
                    unlockedByVIPPool.Allocate().InitUI(state, contentNode, new Vector2(0, state.top), "201");
                }
                break;
            }
        }
    }


    /// <summary>
    /// Inverse of ResetVIPStage: moves the first matching visible VIP element from the lock button
    /// to the unlocked VIP button.
    /// </summary>
    public void UnlockVIPStage(int id)
    {
        foreach (StageElement state in stageElementList)
        {
            if (state.id == id && state.inited && state.unlockType == Stage.UnlockType.VIP)
            {
                if (state.stageButtonUI is StageButtonUnlockByVIPUI)
                {
                    state.stageButtonUI.transform.localPosition = new Vector3(2000, 0);
                    unlockedByVIPPool.Recycle(state.stageButtonUI as StageButtonUnlockByVIPUI);
                    unlockedVIPUIPool.Allocate().InitUI(state, contentNode, new Vector2(0, state.top), "201");
                }
                break;
            }
        }
    }


    /// <summary>
    /// Replaces the button of each visible element with this id by an unlocked button. A rec button
    /// is recreated from the hot prefab; a pooled button is returned to the pool for its unlock
    /// type.
    /// </summary>
    public void UnlockStage(int id)
    {
        foreach (StageElement state in stageElementList)
        {
            if (state.id == id && state.inited)
            {
                if (state.stageButtonUI.rec)
                {
                    var obj = state.stageButtonUI;
                    state.stageButtonUI = Instantiate(Facade.Instance.ResourcesLoad<StageButtonUnlockedUI>("pfb_StageButtonUnlockedHot"), contentNode);
                    state.stageButtonUI.OnSpawn();
                    state.stageButtonUI.InitUI(obj.myStageElement, contentNode, obj.transform.localPosition, "201");
                    Destroy(obj.gameObject);
                }
                else
                {
                    state.stageButtonUI.transform.localPosition = new Vector3(2000, 0);
                    if (state.unlockType == Stage.UnlockType.Crown)
                    {
                        unlockByCrownUIPool.Recycle(state.stageButtonUI as StageButtonUnlockByCrownUI);
                    }
                    else if (state.unlockType == Stage.UnlockType.Buy)
                    {
                        unlockByDiamondUIPool.Recycle(state.stageButtonUI as StageButtonUnlockByDiamondUI);
                    }
                    else if(state.unlockType == Stage.UnlockType.AD)
                    {
                        unlockedByADPool.Recycle(state.stageButtonUI as StageButtonUnlockByAD);
                    }
                    unlockedUIPool.Allocate().InitUI(state, contentNode, new Vector2(0, state.top), "201");
                }
            }
        }
    }

    #region 内部类
    /// <summary>
    /// Wraps a Stage with its layout range and current button; most properties read straight
    /// through to the Stage. The constructor registers three event handlers, and each reacts only
    /// when the event id matches and the element is inited, that is, while it has a live button.
    /// </summary>
    public class StageElement
    {
        private Stage stage;
        /// <summary>
        /// Content-local y values; top is above buttom by stageButtonHeight.
        /// </summary>
        public float top;
        public float buttom;

        public bool inited;

        public StageButtonUI stageButtonUI;

        public int id { get { return stage.id; } }

        public bool isLoading { get { return stage.isLoading; } }

        public float loadingProgress { get { return stage.loadingProgress; } }

        /// <summary>
        /// The only writable property; the setter writes through to the Stage.
        /// </summary>
        public bool collect { get { return stage.collect; } set { stage.collect = value; } }

        public Sprite stageSprite { get { return stage.stageimage; } }

        public string stageName { get { return stage.stageName; } }

        public string author { get { return stage.author; } }

        public bool unlocked { get { return stage.unlocked; } }

        public Stage.UnlockType unlockType { get { return stage.unlockType; } }

        public int diamondMaxNum { get { return stage.diamondMaxNum; } }

        public int unlockCrownNum { get { return stage.unlockCrownNum; } }
        public int unlockDiamondNum { get { return stage.unlockDiamondNum; } }

        public string Serialnumber { get { return stage.Serialnumber; } }

        public StageElement(Stage stage)
        {
            this.stage = stage;
            inited = false;

            //update  play状态的监听
            EventHandler.RegisterEvent<int, bool>("OnTryListenerStateChanage", (_id, play) =>
            {
                if (id == _id && inited)
                {
                    stageButtonUI.ChangePlayStateUI(play);
                }
            });


            //UPDATE   progress crown cup 的监听
            EventHandler.RegisterEvent<int, int, int, int>("UpdateProgressAndCrownAndCup", (_id, _progress, _crown, _cup) =>
            {
                // Progress updates apply only to unlocked stages, whose buttons are cast to
                // StageButtonUnlockedUI.
                if (_id == id && inited && unlocked)
                {
                    (stageButtonUI as StageButtonUnlockedUI).UpdateProgressAndCrownUIAndCup(_progress, _crown, _cup);
                }
            });

            EventHandler.RegisterEvent<int, int>("UpdateStageTopDiamondUI", (_id, _num) =>
            {

                // This handler checks the button's actual type instead of the unlocked flag.
                if (_id == id && inited && stageButtonUI is StageButtonUnlockedUI)
                {
                    (stageButtonUI as StageButtonUnlockedUI).UpdateGotDiamondNumUI(_num);
                }
            });
        }
    }
    #endregion

}
