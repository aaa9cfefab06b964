/*
 * Draws y = a·x² + b·x + c from x = l to x = r on the attached LineRenderer, and rebuilds it every
 * frame.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class Parabola : MonoBehaviour
{
    public float a;
    public float b;
    public float c;

    public float l;
    public float r;

    public int count;

    LineRenderer lr;

    // Start is called before the first frame update
    void Start()
    {
        lr = GetComponent<LineRenderer>();
        lr.positionCount = count;
    }

    // Update is called once per frame
    void Update()
    {
        // count is the number of segments, so there are count + 1 points. For example, l = -1, r =
        // 1 and count = 4 give x = -1, -0.5, 0, 0.5, 1.
        var deltaX = (r - l) / count;

        lr.positionCount = count + 1;

        for (var i = 0; i != count + 1; ++i)
        {
            var pos = new Vector2();
            pos.x = l + deltaX * i;
            pos.y = pos.x * pos.x * a + b * pos.x + c;

            lr.SetPosition(i, pos);
        }
    }
}
