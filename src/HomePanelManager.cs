/*
 * Moves Dotlines vertically, to y 21.8 at scroll value 0 and 2.8 at 1.
 */
using UnityEngine;

public class HomePanelManager : MonoBehaviour
{
    public RectTransform StageList;
    public GameObject Dotlines;
    public void OnValueChange(Vector2 UpOrDown)
    {
        Dotlines.transform.position = new Vector3(0,21.8f- 19* UpOrDown.y,0);
    }
}
