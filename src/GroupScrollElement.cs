/// <summary>
/// Layout record of one crown group in the home song list, like HomePanelStageButtonPool.StageElement
/// for a stage: id is the crowns the group's stages need, top and buttom its y extent in the list,
/// inited whether a StageGroupUI shows it now, ui the one that shows or last showed it.
/// </summary>
public class GroupScrollElement
{
    public int id;
    public float top;
    public float buttom;
    public bool inited;
    public StageGroupUI ui;
}
