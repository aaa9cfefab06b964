/*
 * Spins the object around its z axis every frame, R × 20 degrees per second.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CDRotate : MonoBehaviour
{
    public int R;
    void Update()
    {
        transform.Rotate(R * new Vector3(0, 0, 1) * Time.deltaTime * 20);
    }
}
