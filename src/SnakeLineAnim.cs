/*
 * At Start, caches the SnakeStageController on its parent and its own mesh's shared material.
 */
using UnityEngine;


public class SnakeLineAnim : MonoBehaviour
{
    private SnakeStageController stageController;
    private Material material;
    private void Start()
    {
        stageController = transform.parent.GetComponent<SnakeStageController>();
        material = transform.GetComponent<MeshRenderer>().sharedMaterial;
    }
}
