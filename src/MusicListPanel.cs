/*
 * Shows a home-screen stage list as four switchable tabs (all, collected, recommended, VIP) and
 * keeps only the stage buttons near the viewport spawned. Init builds a separate element list for
 * each tab, lays out each list's slots, and saves a scroll position for each list in posDict. The
 * scroll callback recycles buttons that leave the view and allocates pooled buttons for elements
 * that enter it, choosing the pool by unlock state and lock type. The Change2 methods release the
 * old list's buttons, restore the new list's saved scroll, then refresh. The Unlock and Reset
 * methods swap one spawned button for the variant that matches a changed lock state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MusicListPanel : MonoBehaviour
{
    [SerializeField]
    RectTransform viewRectNode;
    [SerializeField]
    RectTransform contentNode;
    [SerializeField]
    RectTransform addMusic;
    [SerializeField]
    RectTransform moreSong;
    StageConfig stageConfig;
    [SerializeField]
    Text collectText;
    [SerializeField]
    Text allText;
    [SerializeField]
    Text recommendText;
    [SerializeField]
    Text vipText;
    /// <summary>
    /// Label colours for the active tab and the other tabs; each Change2 method sets its own label
    /// to one of them.
    /// </summary>
    public Color selectedColor;
    public Color normalColor;

    /// <summary>
    /// One element list per tab. Each list holds its own StageElement instances, so a stage shown
    /// in two tabs keeps separate top, bottom and inited state in each.
    /// </summary>
    List<HomePanelStageButtonPool.StageElement> collectStageList;
    List<HomePanelStageButtonPool.StageElement> vipStageList;
    List<HomePanelStageButtonPool.StageElement> recommendList;
    /// <summary>
    /// The list currently shown. Every scroll refresh, content resize and unlock or reset method
    /// works on this list only.
    /// </summary>
    List<HomePanelStageButtonPool.StageElement> selected;
    List<HomePanelStageButtonPool.StageElement> allList;

    /// <summary>
    /// Short tab code ("a", "f", "v" or "s") set by Init and the Change2 methods. It is passed to
    /// every spawned button and appended to the analytics event name.
    /// </summary>
    public string panelName = string.Empty;

    /// <summary>
    /// Played when a tab is switched on.
    /// </summary>
    public AudioClip changeClip;

    /// <summary>
    /// Must run before any other method, since the lists, selected and the posDict entries are
    /// created here. A stage goes into the VIP list when its unlock type is VIP, into the recommend
    /// list when flagged, and into the all list in every case.
    /// </summary>
    public void Init(StageConfig stageConfig)
    {
        this.stageConfig = stageConfig;
        collectStageList = new List<HomePanelStageButtonPool.StageElement>();
        vipStageList = new List<HomePanelStageButtonPool.StageElement>();
        recommendList = new List<HomePanelStageButtonPool.StageElement>();
        allList = new List<HomePanelStageButtonPool.StageElement>();
        foreach (Stage stage in stageConfig.stageList)
        {
            if (stage.unlockType == Stage.UnlockType.VIP)
            {
                vipStageList.Add(new HomePanelStageButtonPool.StageElement(stage));
            }
            if (stage.recommend)
            {
                recommendList.Add(new HomePanelStageButtonPool.StageElement(stage));
            }
            allList.Add(new HomePanelStageButtonPool.StageElement(stage));
        }
        // The collected list comes from the config's initial index list, read through the
        // stageConfig indexer, so each index must be valid for it.
        foreach (int index in stageConfig.collectList4Init)
        {
            collectStageList.Add(new HomePanelStageButtonPool.StageElement(stageConfig[index]));
        }
        // The all tab is the starting tab, matching panelName "a".
        selected = allList;
        panelName = "a";
        ComputeStageElementPos(collectStageList);
        ComputeStageElementPos(allList);
        ComputeStageElementPos(recommendList);
        ComputeStageElementPos(vipStageList);
        // Sized with one extra button height, the amount the all and recommend tabs use.
        ResetContentSize(HomePanelStageButtonPool.stageButtonHeight);
        // Every tab starts from the same saved scroll position, taken before anything has
        // scrolled. posDict keys are list references, so each tab's entry survives later changes
        // to that list's contents.
        Vector2 pos = contentNode.localPosition;
        posDict.Add(allList, pos);
        posDict.Add(collectStageList, pos);
        posDict.Add(vipStageList, pos);
        posDict.Add(recommendList, pos);
        // Spawns the buttons visible at the starting position.
        OnScrollRectValueChange(Vector2.zero);
        // Keeps the collected tab in step when a stage's collect flag changes: _collect true adds
        // the stage at the front, false removes the first element with that id.
        EventHandler.RegisterEvent<int, bool>("ChangeCollectState", (_id, _collect) =>
        {
            // Buttons are released before the list changes because inserting or removing shifts
            // every later slot while spawned buttons still sit at the old positions. When the
            // panel is inactive, OnDisable has already released them.
            if (gameObject.activeSelf && selected == collectStageList)
            {
                ResetStageElement(collectStageList);
            }
            if (_collect)
            {
                collectStageList.Insert(0, new HomePanelStageButtonPool.StageElement(stageConfig[_id]));
            }
            else
            {
                // Only the first match is removed; an id not in the list leaves the list
                // unchanged.
                for (int i = 0; i != collectStageList.Count; i++)
                {
                    if (collectStageList[i].id == _id)
                    {
                        collectStageList.RemoveAt(i);
                        break;
                    }
                }
            }
            // Slots are recomputed even when the tab is hidden, so positions are right when it is
            // next shown.
            ComputeStageElementPos(collectStageList);
            if (collectStageList.Count != 0)
            {
                // The add-music node takes the slot after the last element, 270 below the last
                // top, which is the same step ComputeStageElementPos uses. With three elements the
                // last top is -540, so the node goes to -810.
                addMusic.localPosition = new Vector2(0f, collectStageList[collectStageList.Count - 1].top - 270f);
            }
            else
            {
                addMusic.localPosition = Vector2.zero;
            }

            // Only a visible collected tab is resized and respawned here; the other tabs do this
            // when they are switched on.
            if (gameObject.activeSelf && selected == collectStageList)
            {
                ResetContentSize(HomePanelStageButtonPool.stageButtonHeight * 2f);
                OnScrollRectValueChange(Vector2.zero);
            }
        });
    }

    /// <summary>
    /// Respawns the visible buttons of the tab that was selected when the panel was disabled.
    /// </summary>
    void OnEnable()
    {
        OnScrollRectValueChange(Vector2.zero);
    }

    /// <summary>
    /// Returns every spawned button of the current tab to its pool while the panel is hidden.
    /// </summary>
    void OnDisable()
    {
        ResetStageElement(selected);
    }

    /// <summary>
    /// Gives each element a slot stepping down 270 units from 0, with the bottom one button height
    /// below the top. For example, element 2 gets top -540 and bottom -540 minus stageButtonHeight.
    /// </summary>
    void ComputeStageElementPos(List<HomePanelStageButtonPool.StageElement> list)
    {
        float topPos = 0f;
        float delta = 270f;
        for (int i = 0; i != list.Count; i++)
        {
            HomePanelStageButtonPool.StageElement element = list[i];
            element.top = topPos;
            element.buttom = topPos - HomePanelStageButtonPool.stageButtonHeight;
            topPos -= delta;
        }
    }

    /// <summary>
    /// The Vector2 argument is ignored. Both overloads read the scroll offset from contentNode, so
    /// callers pass Vector2.zero.
    /// </summary>
    public void OnScrollRectValueChange(Vector2 v2)
    {
        OnScrollRectValueChange(selected, v2);
    }

    /// <summary>
    /// An element counts as in view when its slot, shifted by the content's y, overlaps the
    /// viewport rect. A spawned element is released only once it is more than 300 units past either
    /// edge, so buttons near an edge are not recycled and reallocated on every small scroll.
    /// </summary>
    public void OnScrollRectValueChange(List<HomePanelStageButtonPool.StageElement> list, Vector2 v2)
    {
        // This stores the list's saved scroll. The list's own saved position must therefore be
        // applied to contentNode before the call, or the previous tab's position would be stored
        // under this list.
        posDict[list] = contentNode.localPosition;
        float pos = contentNode.localPosition.y;
        float viewTop = viewRectNode.rect.yMax;
        float viewBottom = viewRectNode.rect.yMin;
        float border = 300f;
        for (int i = 0; i != list.Count; i++)
        {
            HomePanelStageButtonPool.StageElement element = list[i];
            // Suppose the viewport spans -500 to 500 and the content y is 600. An element with top
            // -1200 then has top+pos = -600: it is out of view, but not below -800, so its button
            // is kept.
            if (element.top + pos < viewBottom || element.buttom + pos > viewTop)
            {
                if (element.inited)
                {
                    if (element.top + pos < viewBottom - border || element.buttom + pos > viewTop + border)
                    {
                        // Each release branch mirrors the allocation branch below, so a button
                        // goes back to the pool it was taken from.
                        element.inited = false;
                        if (element.unlocked)
                        {
                            if (element.unlockType == Stage.UnlockType.VIP)
                            {
                                HomePanelStageButtonPool.unlockedVIPUIPool.Recycle(element.stageButtonUI as StageButtonUnlockedUI);
                            }
                            else
                            {
                                HomePanelStageButtonPool.unlockedUIPool.Recycle(element.stageButtonUI as StageButtonUnlockedUI);
                            }
                        }
                        else if (element.unlockType == Stage.UnlockType.VIP)
                        {
                            HomePanelStageButtonPool.unlockedByVIPPool.Recycle(element.stageButtonUI as StageButtonUnlockByVIPUI);
                        }
                        else if (element.unlockType == Stage.UnlockType.Crown)
                        {
                            HomePanelStageButtonPool.unlockByCrownUIPool.Recycle(element.stageButtonUI as StageButtonUnlockByCrownUI);
                        }
                        else if (element.unlockType == Stage.UnlockType.Buy)
                        {
                            HomePanelStageButtonPool.unlockByDiamondUIPool.Recycle(element.stageButtonUI as StageButtonUnlockByDiamondUI);
                        }
                        else if (element.unlockType == Stage.UnlockType.AD)
                        {
                            HomePanelStageButtonPool.unlockedByADPool.Recycle(element.stageButtonUI as StageButtonUnlockByAD);
                        }
                    }
                }
            }
            else
            {
                // Pool choice: unlocked VIP stages use unlockedVIPUIPool and other unlocked stages
                // use unlockedUIPool. Locked stages use the pool for their lock type (VIP, Buy,
                // Crown or AD).
                if (!element.inited)
                {
                    StageButtonUI ui = null;
                    if (element.unlocked)
                    {
                        if (element.unlockType == Stage.UnlockType.VIP)
                        {
                            ui = HomePanelStageButtonPool.unlockedVIPUIPool.Allocate();
                        }
                        else
                        {
                            ui = HomePanelStageButtonPool.unlockedUIPool.Allocate();
                        }
                    }
                    else if (element.unlockType == Stage.UnlockType.VIP)
                    {
                        ui = HomePanelStageButtonPool.unlockedByVIPPool.Allocate();
                    }
                    else if (element.unlockType == Stage.UnlockType.Buy)
                    {
                        ui = HomePanelStageButtonPool.unlockByDiamondUIPool.Allocate();
                    }
                    else if (element.unlockType == Stage.UnlockType.Crown)
                    {
                        ui = HomePanelStageButtonPool.unlockByCrownUIPool.Allocate();
                    }
                    else if (element.unlockType == Stage.UnlockType.AD)
                    {
                        ui = HomePanelStageButtonPool.unlockedByADPool.Allocate();
                    }
                    // The button is placed at the element's top inside the content node and
                    // receives the element and the tab code.
                    ui.InitUI(element, contentNode, new Vector2(0f, element.top), panelName);
                }
            }
        }
    }

    /// <summary>
    /// Saved content position for each tab list, looked up by list reference when a tab is switched
    /// on and rewritten on every scroll refresh.
    /// </summary>
    public Dictionary<List<HomePanelStageButtonPool.StageElement>, Vector2> posDict = new Dictionary<List<HomePanelStageButtonPool.StageElement>, Vector2>();

    /// <summary>
    /// With b false, only the label colour and the add-music node change. The actual list switch
    /// happens when another tab's method is called with true.
    /// </summary>
    public void Change2Collect(bool b)
    {
        collectText.color = b ? selectedColor : normalColor;
        addMusic.gameObject.SetActive(b);
        if (b)
        {
            panelName = "f";
            // The analytics event name is the Show_209 type followed by the tab code.
            var action = PushEventButton.PushEventType.Show_209 + "_" + panelName;
            var dictPara = new Dictionary<string, string>();
            dictPara.Add("u", Facade.Instance.GetUserInfo);
            PushEventButton.PushEvent(action, dictPara);
            Facade.Instance.PlaySound(changeClip);
            // Order matters. The old list's buttons are released before selected changes, and the
            // saved position is applied before the refresh, so the refresh stores the correct
            // position for this tab.
            ResetStageElement(selected);
            selected = collectStageList;
            contentNode.localPosition = posDict[selected];
            // Two button heights of extra content leave room for the add-music node below the last
            // slot. An empty list puts the node at the content origin.
            ResetContentSize(HomePanelStageButtonPool.stageButtonHeight * 2f);
            if (selected.Count != 0)
            {
                addMusic.localPosition = new Vector2(0f, selected[selected.Count - 1].top - 270f);
            }
            else
            {
                addMusic.localPosition = Vector2.zero;
            }
            OnScrollRectValueChange(Vector2.zero);
        }
    }

    public void Change2VIP(bool b)
    {
        // The more-song node is shown only while the VIP tab is on.
        moreSong.gameObject.SetActive(b);
        vipText.color = b ? selectedColor : normalColor;
        if (b)
        {
            panelName = "v";
            var action = PushEventButton.PushEventType.Show_209 + "_" + panelName;
            var dictPara = new Dictionary<string, string>();
            dictPara.Add("u", Facade.Instance.GetUserInfo);
            PushEventButton.PushEvent(action, dictPara);
            Facade.Instance.PlaySound(changeClip);
            ResetStageElement(selected);
            selected = vipStageList;
            contentNode.localPosition = posDict[selected];
            ResetContentSize(HomePanelStageButtonPool.stageButtonHeight * 2f);
            if (selected.Count != 0)
            {
                // Placed one slot below the last element plus 10 more units; with a last top of
                // -540 it goes to -820.
                moreSong.localPosition = new Vector2(0f, selected[selected.Count - 1].top - 270f - 10f);
            }
            else
            {
                moreSong.localPosition = Vector2.zero;
            }
            OnScrollRectValueChange(Vector2.zero);
        }
    }

    public void Change2Recommend(bool b)
    {
        recommendText.color = b ? selectedColor : normalColor;
        if (b)
        {
            panelName = "s";
            var action = PushEventButton.PushEventType.Show_209 + "_" + panelName;
            var dictPara = new Dictionary<string, string>();
            dictPara.Add("u", Facade.Instance.GetUserInfo);
            PushEventButton.PushEvent(action, dictPara);
            Facade.Instance.PlaySound(changeClip);
            ResetStageElement(selected);
            selected = recommendList;
            contentNode.localPosition = posDict[selected];
            // Only one extra button height, since this tab has no trailing node.
            ResetContentSize(HomePanelStageButtonPool.stageButtonHeight);
            OnScrollRectValueChange(Vector2.zero);
        }
    }

    /// <summary>
    /// Same switch sequence as the other tabs, restoring the all list and tab code "a".
    /// </summary>
    public void Chnage2All(bool b)
    {
        allText.color = b ? selectedColor : normalColor;
        if (b)
        {
            panelName = "a";
            var action = PushEventButton.PushEventType.Show_209 + "_" + panelName;
            var dictPara = new Dictionary<string, string>();
            dictPara.Add("u", Facade.Instance.GetUserInfo);
            PushEventButton.PushEvent(action, dictPara);
            Facade.Instance.PlaySound(changeClip);
            ResetStageElement(selected);
            selected = allList;
            contentNode.localPosition = posDict[selected];
            ResetContentSize(HomePanelStageButtonPool.stageButtonHeight);
            OnScrollRectValueChange(Vector2.zero);
        }
    }

    /// <summary>
    /// Recycles every spawned button in the list into the pool matching its unlock state and lock
    /// type, and clears inited. Elements without a button are skipped, so a second call does
    /// nothing.
    /// </summary>
    public void ResetStageElement(List<HomePanelStageButtonPool.StageElement> list)
    {
        foreach (var element in list)
        {
            if (element.inited)
            {
                element.inited = false;
                if (element.unlocked)
                {
                    if (element.unlockType == Stage.UnlockType.VIP)
                    {
                        HomePanelStageButtonPool.unlockedVIPUIPool.Recycle(element.stageButtonUI as StageButtonUnlockedUI);
                    }
                    else
                    {
                        HomePanelStageButtonPool.unlockedUIPool.Recycle(element.stageButtonUI as StageButtonUnlockedUI);
                    }
                }
                else if (element.unlockType == Stage.UnlockType.VIP)
                {
                    HomePanelStageButtonPool.unlockedByVIPPool.Recycle(element.stageButtonUI as StageButtonUnlockByVIPUI);
                }
                else if (element.unlockType == Stage.UnlockType.Crown)
                {
                    HomePanelStageButtonPool.unlockByCrownUIPool.Recycle(element.stageButtonUI as StageButtonUnlockByCrownUI);
                }
                else if (element.unlockType == Stage.UnlockType.Buy)
                {
                    HomePanelStageButtonPool.unlockByDiamondUIPool.Recycle(element.stageButtonUI as StageButtonUnlockByDiamondUI);
                }
                else if (element.unlockType == Stage.UnlockType.AD)
                {
                    HomePanelStageButtonPool.unlockedByADPool.Recycle(element.stageButtonUI as StageButtonUnlockByAD);
                }
            }
        }
    }

    /// <summary>
    /// Swaps the button of a stage in the current tab that has a spawned button. The loop does not
    /// stop at the first match, so every element with the id is handled.
    /// </summary>
    public void UnlockStage(int id)
    {
        if (selected == null )
        {
            return;
        }
        foreach (var element in selected)
        {
            if (element.id == id && element.inited)
            {
                
                // When rec is set, the replacement is a new instance of a prefab loaded from
                // Resources instead of a pooled button. It takes over the old button's element and
                // position, and the old object is destroyed instead of recycled.
                if (element.stageButtonUI.rec)
                {
                    StageButtonUI ui = element.stageButtonUI;

                    element.stageButtonUI = Instantiate(Facade.Instance.ResourcesLoad<StageButtonUnlockedUI>("pfb_StageButtonUnlockedHot"), contentNode);
                    element.stageButtonUI.OnSpawn();
                    element.stageButtonUI.InitUI(ui.myStageElement, contentNode, ui.transform.localPosition, panelName);
                    Destroy(ui.gameObject);
                }
                else
                {
                    // The locked button is moved out to x 2000 before it goes back to its pool.
                    // The unlocked button comes from unlockedUIPool and is placed at the element's
                    // slot.
                    element.stageButtonUI.transform.localPosition = new Vector3(2000f, 0f);
                    if (element.unlockType == Stage.UnlockType.Crown)
                    {
                        HomePanelStageButtonPool.unlockByCrownUIPool.Recycle(element.stageButtonUI as StageButtonUnlockByCrownUI);
                    }
                    else if (element.unlockType == Stage.UnlockType.Buy)
                    {
                        HomePanelStageButtonPool.unlockByDiamondUIPool.Recycle(element.stageButtonUI as StageButtonUnlockByDiamondUI);
                    }
                    else if (element.unlockType == Stage.UnlockType.AD)
                    {
                        HomePanelStageButtonPool.unlockedByADPool.Recycle(element.stageButtonUI as StageButtonUnlockByAD);
                    }
                    StageButtonUI ui = HomePanelStageButtonPool.unlockedUIPool.Allocate();
                    ui.InitUI(element, contentNode, new Vector2(0f, element.top), panelName);
                }

                
            }
        }
    }

    /// <summary>
    /// Turns a locked VIP button into an unlocked VIP one. It stops at the first element with the
    /// id and does nothing when that element's button is not a locked VIP button.
    /// </summary>
    public void UnlockVIPStage(int id)
    {
        if (selected == null)
        {
            return;
        }
        foreach (var element in selected)
        {
            if (element.id == id && element.inited)
            {
                if (!(element.stageButtonUI is StageButtonUnlockByVIPUI))
                {
                    break;
                }
                element.stageButtonUI.transform.localPosition = new Vector3(2000f, 0f);
                HomePanelStageButtonPool.unlockedByVIPPool.Recycle(element.stageButtonUI as StageButtonUnlockByVIPUI);
                StageButtonUI ui = HomePanelStageButtonPool.unlockedVIPUIPool.Allocate();
                ui.InitUI(element, contentNode, new Vector2(0f, element.top), panelName);
                break;
            }
        }
    }

    /// <summary>
    /// Reverse of UnlockVIPStage: an unlocked button on the element goes back to unlockedVIPUIPool
    /// and is replaced by a locked VIP button. Any other button type is left as it is.
    /// </summary>
    public void ResetVIPStage(int id)
    {
        if (selected == null)
        {
            return;
        }
        foreach (var element in selected)
        {
            if (element.id == id && element.inited)
            {
                if (element.stageButtonUI is StageButtonUnlockedUI)
                {
                    element.stageButtonUI.transform.localPosition = new Vector3(2000f, 0f);
                    HomePanelStageButtonPool.unlockedVIPUIPool.Recycle(element.stageButtonUI as StageButtonUnlockedUI);
                    StageButtonUI ui = HomePanelStageButtonPool.unlockedByVIPPool.Allocate();
                    ui.InitUI(element, contentNode, new Vector2(0f, element.top), panelName);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Turns an unlocked button back into a locked-by-diamond one. The new button comes from the
    /// pool, or, when rec is set, is a new instance of a Resources prefab that takes the old
    /// position. Unlike the VIP methods, it keeps scanning after a match.
    /// </summary>
    public void ResetDiamondStage(int id)
    {
        if (selected == null)
        {
            return;
        }
        foreach (var element in selected)
        {
            if (element.inited)
            {
                if (element.id == id && element.stageButtonUI is StageButtonUnlockedUI)
                {
                    if (!element.stageButtonUI.rec)
                    {
                        element.stageButtonUI.transform.localPosition = new Vector3(2000f, 0f);
                        HomePanelStageButtonPool.unlockedUIPool.Recycle(element.stageButtonUI as StageButtonUnlockedUI);
                        StageButtonUI ui = HomePanelStageButtonPool.unlockByDiamondUIPool.Allocate();
                        ui.InitUI(element, contentNode, new Vector2(0f, element.top), panelName);
                    }
                    else
                    {
                        StageButtonUI ui = element.stageButtonUI;
                        element.stageButtonUI = Instantiate(Facade.Instance.ResourcesLoad<StageButtonUnlockByDiamondUI>("pfb_StageButtonUnlcokByDiamondHot"), contentNode);
                        element.stageButtonUI.OnSpawn();
                        element.stageButtonUI.InitUI(ui.myStageElement, contentNode, ui.transform.localPosition, panelName);
                        Destroy(ui.gameObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the content height to reach half a button below the last slot's bottom, plus addHeight.
    /// With three elements and button height 200, the last bottom is -740, so addHeight 200 gives
    /// 740 + 200 + 100 = 1040. An empty list gets two button heights plus addHeight.
    /// </summary>
    public void ResetContentSize(float addHeight)
    {
        if (selected.Count != 0)
        {
            contentNode.sizeDelta = new Vector2(contentNode.sizeDelta.x, -selected[selected.Count - 1].buttom + addHeight + HomePanelStageButtonPool.stageButtonHeight * 0.5f);
        }
        else
        {
            contentNode.sizeDelta = new Vector2(contentNode.sizeDelta.x, HomePanelStageButtonPool.stageButtonHeight * 2f + addHeight);
        }


    }
}
