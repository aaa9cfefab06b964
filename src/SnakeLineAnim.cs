using UnityEngine;


/// <summary>
/// Caches the parent stage controller and the shared line material.
/// </summary>
public class SnakeLineAnim : MonoBehaviour
{
    private SnakeStageController s;
    private Material m;
    private void Start()
    {
        s = transform.parent.GetComponent<SnakeStageController>();
        // sharedMaterial is the asset shared by every renderer using it.
        m = transform.GetComponent<MeshRenderer>().sharedMaterial;
    }
}
