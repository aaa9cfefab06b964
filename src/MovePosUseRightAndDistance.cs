/*
 * Context-menu action that moves the object along its right axis by distance.
 */
using UnityEngine;

#pragma warning disable 0219

public class MovePosUseRightAndDistance : MonoBehaviour {

    public float distance;
    [ContextMenu("Move")]
    public void Move()
    {
        
       
        transform.position += transform.right * distance;
    }




}
