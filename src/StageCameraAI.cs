/*
 * Moves the main camera each frame: with a target it follows the target's y and takes x from the
 * pathPoints polyline at that height; without one it climbs at moveSpeed per second with x at
 * zero.
 */
using UnityEngine;

public class StageCameraAI : MonoBehaviour
{

    public Vector2[] pathPoints;
    Transform cameraTransfom;
    public StageController target;
    public float y;
    public float moveSpeed;
    void OnEnable()
    {
        // Looked up again on every enable and cached for LateUpdate.
        cameraTransfom = Camera.main.transform;
    }

    void LateUpdate()
    {
        float y = 0;
        float x = 0;
        if (target)
        {
            y = target.position.y;
            x = target.position.x;
            // Searches from the last segment down for one starting at or below y, and Lerp clamps,
            // so above the top point x stays there; points (0,0),(2,10) with y 5 give x 1.
            for (int i = pathPoints.Length - 2; i > -1; i--)
            {
                if (pathPoints[i].y <= y)
                {
                    x = Mathf.Lerp(pathPoints[i].x, pathPoints[i + 1].x, (y - pathPoints[i].y) / (pathPoints[i + 1].y - pathPoints[i].y));
                    break;
                }
            }
        }
        else
        {
            // The field keeps the accumulated height between frames; the local y shadows it.
            this.y += moveSpeed * Time.deltaTime;
            y = this.y;
            for (int i = pathPoints.Length - 2; i > -1; i--)
            {
                if (pathPoints[i].y <= y)
                {
                    break;
                }
            }
        }
        cameraTransfom.position = new Vector3(x, y, cameraTransfom.position.z);
    }
}
