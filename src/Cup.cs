/*
 * Makes a cup pickup that, once the stage controller passes above it, reports itself to the stage
 * manager and hides.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class Cup : MonoBehaviour
{
    public StageController sc;
    public int localIndex;


    public float r = 0.2f;
    private float sqrR = 0.09f;

    private void Start()
    {
        sqrR = r * r;
    }
    private void Update()
    {
        if (sc.transform.position.y > transform.position.y)
        {
            sc.stageManager.GetCup(this);
            gameObject.SetActive(false);
        }
    }
}
