/*
 * Scatters gift objects. For every fifth child of toshow, it takes a random child of liwu,
 * reparents it under toshow and places it 2.5 units to the left or right of that child.
 */
using UnityEngine;

public class ShowLiwu : MonoBehaviour
{
    public Transform liwu;
    public Transform toshow;
    [ContextMenu("Show")]
    public void Show()
    {
        // Acts on children 0, 5, 10, and so on, of those there before the first gift joins them.
        int count = toshow.childCount;
        for (int i =0 ;i<count;i++)
        {
            if(i%5==0)
            {
                int index = Random.Range(0, liwu.childCount);
                Transform gift = liwu.GetChild(index);
                gift.SetParent(toshow);
                // Integer Random.Range excludes its upper bound, so only cases 0 and 1 occur.
                switch (Random.Range(0,2))
                {
                    case 0:
                        gift.position = toshow.GetChild(i).position + new Vector3(-2.5f, 0, 0);
                        break;
                    case 1:
                        gift.position = toshow.GetChild(i).position + new Vector3(2.5f, 0, 0);
                        break;
                    default:break;
                }
                
            }   
        }
    }
}
