using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Header of a crown group in the home song list (pfb_NewStageGroupUI), pooled by
/// HomePanelStageButtonPool. Init binds it to a group both ways and puts it at the group's top with
/// the crowns the group needs. OnRecyle only marks it free: it keeps its element and place, so a
/// group scrolled back into view before another group takes the header just takes it back.
/// </summary>
public class StageGroupUI : MonoBehaviour
{
    public GroupScrollElement element;
    public bool inited;

    [SerializeField]
    Text crownNumText;

    public void OnSpawn()
    {
        inited = false;
    }

    public void Init(GroupScrollElement newElement)
    {
        element = newElement;
        newElement.ui = this;
        newElement.inited = true;
        inited = true;
        crownNumText.text = newElement.id.ToString();
        transform.localPosition = new Vector3(0, newElement.top);
    }

    public void OnRecyle()
    {
        inited = false;
    }
}
